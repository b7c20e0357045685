/*
 * Pairs a project's name with its folder path.
 */
namespace Core.Common.Settings
{
    public class Project
    {
        public string Name { get; set; }

        public string Folder { get; set; }
    }
}
