/*
 * Keeps a list of projects, each with a Name and a Folder, in projects.txt inside the
 * OsFolders.MyDocsSewProProjects folder. SaveProjects writes the list as alternating Name= and
 * Folder= lines. GetProject reloads from that file before searching, so a lookup discards any
 * unsaved changes to Projects. Each method logs exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.Common.Settings
{
    public class SmartEditProProjectsList
    {
        public List<Project> Projects { get; set; }

        public SmartEditProProjectsList()
        {
            Projects = new List<Project>();
        }

        public Project GetProject(string name)
        {
            try
            {
                LoadProjects();
                // The match is case-sensitive. The method returns null when no name matches or
                // when an exception is caught.
                return Projects.FirstOrDefault(p => p.Name.Equals(name));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
            return null;
        }

        public void LoadProjects()
        {
            try
            {
                var sFile = string.Format("{0}{1}", GeneralHelper.GetOsFolder(OsFolders.MyDocsSewProProjects), "projects.txt");
                Projects.Clear();
                if (File.Exists(sFile))
                {
                    var lines = new List<string>();
                    GeneralHelper.LoadFile(lines, sFile);
                    // Reads the lines in pairs, name then folder. The bound Count-1 drops an
                    // unpaired last line, so a file of 5 lines gives 2 projects. A missing file
                    // leaves Projects empty after the Clear.
                    for (var l = 0; l < lines.Count-1; l += 2)
                    {
                        var project = new Project();
                        project.Name = StringsHelper.GetAfter(lines[l], "=", false);
                        project.Folder = StringsHelper.GetAfter(lines[l+1], "=", false);
                        Projects.Add(project);
                    }
                    Projects = Projects.OrderBy(p => p.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        public void SaveProjects()
        {
            try
            {
                var sFile = string.Format("{0}{1}", GeneralHelper.GetOsFolder(OsFolders.MyDocsSewProProjects), "projects.txt");
                var lines = new List<string>();
                // Sorting before writing makes the file order match the order LoadProjects
                // produces.
                Projects = Projects.OrderBy(p => p.Name).ToList();
                foreach (var project in Projects)
                {
                    lines.Add(string.Format("Name={0}", project.Name));
                    lines.Add(string.Format("Folder={0}", project.Folder));
                }
                GeneralHelper.WriteFile(lines, sFile);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
    }
}
