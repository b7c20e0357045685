/*
 * Shows notes as rich-text editors in dock panels stacked at the top of a container. Each
 * NotePanel owns one editor and loads and saves it through DocumentPage's static helpers, so notes
 * and document tabs share the same RTF, save and event rules. NotePanels keeps the open notes in
 * opening order and gives new ones the shared spell checker and zoom. It recomputes every panel
 * height whenever a note is added, removed or expanded. Form events and the file-date update work
 * only after SetMainForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AtomicBiz.View_Models;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using Scribbler.Forms;

namespace Scribbler.Code
{
    public class NotePanel
    {
        private ScribblerForm _form;

        public NotePanel(TreeItemViewModel item, DockPanel panel)
        {
            PageItemDetails = item;
            NoteDockPanel = panel;
            NoteDockPanel.Text = item.Caption;
            // Notes always use the simple view, never print layout.
            RichEdit = new RichEditControl { Dock = DockStyle.Fill, ActiveViewType = RichEditViewType.Simple };
            NoteDockPanel.Controls.Add(RichEdit);
            WordProcessorHelper.AttachAutoCorrect(RichEdit);
        }

        public string FileName { get; set; }

        public DockPanel NoteDockPanel { get; }

        public RichEditControl RichEdit { get; }

        public TreeItemViewModel PageItemDetails { get; }

        public void DoOpenNote()
        {
            DocumentPage.LoadRichEdit(RichEdit, FileName);
        }

        public bool Save()
        {
            return DocumentPage.SaveRichEdit(_form, RichEdit, FileName, PageItemDetails);
        }

        public void SetMainForm(ScribblerForm form)
        {
            _form = form;
            // Passes no page, so entering a note switches the ribbon with a null page.
            DocumentPage.Attach(form, RichEdit, PageItemDetails, null);
        }
    }
}

namespace Scribbler.Code.Notes
{
    public class NotePanels
    {
        private readonly Control _container;
        private readonly DockManager _dockManager;
        private readonly List<NotePanel> _notes = new List<NotePanel>();
        private int _expandedNote;

        public NotePanels(ScribblerForm form, Control container, DockManager dockManager, RibbonControl ribbon)
        {
            _container = container;
            _dockManager = dockManager;
        }

        public string FontName { get; set; }

        public float FontSize { get; set; }

        public SpellChecker SpellChecker { get; set; }

        public int NotesCount => _notes.Count;

        public NotePanel GetNote(string fileName) => _notes.FirstOrDefault(n => n.FileName == fileName);

        public NotePanel CreateNewNotePanel(TreeItemViewModel item)
        {
            var note = new NotePanel(item, _dockManager.AddPanel(DockingStyle.Top));
            note.RichEdit.SpellChecker = SpellChecker;
            note.RichEdit.ActiveView.ZoomFactor = WordProcessorHelper.ZoomFactor;
            _notes.Add(note);
            ResizeNotesPanels();
            return note;
        }

        public bool DoSaveAll()
        {
            var saved = true;
            foreach (var note in _notes.Where(n => n.RichEdit.Modified))
            {
                // The &= does not short-circuit, so every modified note is saved even after a
                // failure; the result is true only if all saves succeed.
                saved &= note.Save();
            }
            return saved;
        }

        public bool NoteModified() => _notes.Any(n => n.RichEdit.Modified);

        public List<int> GetOpenNoteIds() => _notes.Select(n => n.PageItemDetails.ID).ToList();

        public int GetExpandedNote() => _expandedNote;

        public void SetExpandedNote(int itemId)
        {
            _expandedNote = itemId;
            ResizeNotesPanels();
        }

        public void ResizeNotesPanels()
        {
            if (_notes.Count == 0)
            {
                return;
            }
            var height = _container.ClientSize.Height;
            // An id with no open note, such as 0, counts as no expanded note.
            var expanded = _notes.FirstOrDefault(n => n.PageItemDetails.ID == _expandedNote);
            // With no expanded note the height is split evenly, e.g. 900 over 3 gives 300 each.
            // Otherwise the other notes get at most 150 each, e.g. min(150, 900/4) = 150, and the
            // expanded note takes 900 - 2*150 = 600.
            var other = expanded == null ? height / _notes.Count : Math.Min(150, height / (_notes.Count + 1));
            foreach (var note in _notes)
            {
                note.NoteDockPanel.Height = note == expanded ? height - other * (_notes.Count - 1) : other;
            }
        }

        public void RemoveNote(DockPanel panel)
        {
            var note = _notes.FirstOrDefault(n => n.NoteDockPanel == panel);
            if (note != null)
            {
                // Saves any changes before dropping the note from the list.
                note.Save();
                _notes.Remove(note);
                ResizeNotesPanels();
            }
        }

        public void CloseNote(int itemId)
        {
            var note = _notes.FirstOrDefault(n => n.PageItemDetails.ID == itemId);
            if (note != null)
            {
                // Unlike RemoveNote, this drops the note without saving it.
                _notes.Remove(note);
                note.NoteDockPanel.Close();
            }
        }

        public void UpdateNoteName(TreeItemViewModel item)
        {
            // Renames every open note for that item.
            _notes.Where(n => n.PageItemDetails.ID == item.ID).ToList().ForEach(n => n.NoteDockPanel.Text = item.Caption);
        }

        public void SetFontForNewNote(NotePanel note)
        {
            // Applies the stored font with the simple view; notes never get print layout here.
            DocumentPage.SetDefaults(note.RichEdit, FontName, FontSize, false);
        }

        public void SetDefaultsForRichEdit(TreeItemViewModel item)
        {
            _notes.Where(n => n.PageItemDetails.ID == item.ID).ToList().ForEach(SetFontForNewNote);
        }

        public void UpdateFont(string fontName, float fontSize)
        {
            FontName = fontName;
            // Only records the font; open notes change when SetFontForNewNote or
            // SetDefaultsForRichEdit is applied to them.
            FontSize = fontSize;
        }

        public void UpdateZoomFactor(float zoom)
        {
            // Affects open notes only; new notes take WordProcessorHelper.ZoomFactor.
            _notes.ForEach(n => n.RichEdit.ActiveView.ZoomFactor = zoom);
        }

        public void SetAutoCorrect()
        {
            WordProcessorHelper.SetAutoCorrect();
        }
    }
}
