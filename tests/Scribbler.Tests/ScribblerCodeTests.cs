/*
 * Tests the as-you-type correction rules and the tree helpers. Type simulates one keystroke:
 * WordProcessorHelper.Correct sees the text before the caret and the typed character. It returns
 * either null, meaning the character goes in unchanged, or replacement text plus a count of
 * trailing characters to remove. The rule switches are static, so each test sets them before
 * asserting. The tree test binds view models to a TreeList and checks how open state is loaded,
 * found, restored and saved.
 */
using System.Collections.Generic;
using AtomicBiz.View_Models;
using Core.Common;
using DevExpress.XtraTreeList;
using Scribbler.Code;
using Scribbler.Code.Common;
using Xunit;

namespace Scribbler.Tests
{
    public class ScribblerCodeTests
    {
        private static string Type(string before, char typed)
        {
            var replace = WordProcessorHelper.Correct(before, typed, out var remove);
            // On a replacement, the last remove characters of before are dropped and the
            // replacement is appended. The typed character itself is not appended, so it appears
            // only if the replacement contains it.
            return replace == null ? before + typed : before.Substring(0, before.Length - remove) + replace;
        }

        private static void SetRules(bool on)
        {
            WordProcessorHelper.SmartQuotes = on;
            WordProcessorHelper.EmDashes = on;
            WordProcessorHelper.Ellipses = on;
            WordProcessorHelper.CapitaliseFirstLetter = on;
            WordProcessorHelper.UseAutoCorrect = on;
        }

        [Fact]
        public void SmartQuotesOpenAndClose()
        {
            SetRules(true);
            // A double quote after a space opens and one after a word closes. With the rules off,
            // the straight quote passes through unchanged.
            Assert.Equal("He said “", Type("He said ", '"'));
            Assert.Equal("He said “Yes”", Type("He said “Yes", '"'));
            Assert.Equal("‘", Type("", '\''));
            // After a letter, a single quote becomes the closing curly form, as in contractions.
            Assert.Equal("It’", Type("It", '\''));
            SetRules(false);
            Assert.Equal("He said \"", Type("He said ", '"'));
        }

        [Fact]
        public void DashesAndEllipses()
        {
            SetRules(true);
            // A hyphen typed after a hyphen turns the pair into an em dash; a single hyphen stays
            // as typed.
            Assert.Equal("Wait—", Type("Wait-", '-'));
            Assert.Equal("Wait-", Type("Wait", '-'));
            // The third dot completes an ellipsis, replacing the two dots already typed.
            Assert.Equal("So…", Type("So..", '.'));
            SetRules(false);
            Assert.Equal("Wait--", Type("Wait-", '-'));
            Assert.Equal("So...", Type("So..", '.'));
        }

        [Fact]
        public void CapitaliseFirstWordOfSentence()
        {
            SetRules(true);
            // Capitalisation fires when a word is ended by a space or punctuation, at the start of
            // the text, after a full stop, after a newline, and after an opening quote that
            // follows a full stop. It does not fire mid-sentence or after an ellipsis closed by a
            // quote.
            Assert.Equal("The ", Type("the", ' '));
            Assert.Equal("It ended. Then ", Type("It ended. then", ' '));
            Assert.Equal("Line\nNext,", Type("Line\nnext", ','));
            Assert.Equal("It was the ", Type("It was the", ' '));
            Assert.Equal("Yes. “He ", Type("Yes. “he", ' '));
            Assert.Equal("\"Wait...\" he ", Type("\"Wait...\" he", ' '));
            WordProcessorHelper.CapitaliseFirstLetter = false;
            Assert.Equal("the ", Type("the", ' '));
        }

        [Fact]
        public void AutoCorrectListAppliesAsYouType()
        {
            WordProcessorHelper.ForceAutoCorrectFileCopy(true);
            SetRules(true);
            Assert.Equal("I saw the ", Type("I saw teh", ' '));
            // Corrections keep the capital of the typed word and also fire when the word is ended
            // by punctuation.
            Assert.Equal("The ", Type("Teh", ' '));
            Assert.Equal("I believe.", Type("I beleive", '.'));
            WordProcessorHelper.UseAutoCorrect = false;
            Assert.Equal("I saw teh ", Type("I saw teh", ' '));
        }

        [Fact]
        public void TreeStateAndNodeOperations()
        {
            // A flat list linked by ID and ParentId: Book 1 holds folder 4, which holds scene 5.
            // Only the folder starts with TreeOpen set.
            var root = new TreeItemViewModel { ID = 1, ParentId = 0, Caption = "Book", ItemType = ItemType.Book };
            var folder = new TreeItemViewModel { ID = 4, ParentId = 1, Caption = "Part", ItemType = ItemType.Folder, TreeOpen = true };
            var scene = new TreeItemViewModel { ID = 5, ParentId = 4, Caption = "Scene", ItemType = ItemType.Scene };
            var tree = new TreeList { KeyFieldName = "ID", ParentFieldName = "ParentId" };
            tree.DataSource = new List<TreeItemViewModel> { root, folder, scene };

            // ActionLoad is expected to expand nodes whose record has TreeOpen set, which is why
            // the found scene's parent reads as expanded.
            tree.NodesIterator.DoLocalOperation(new NodeOperations(TreeAction.ActionLoad), tree.Nodes);
            var find = new TreeListFindByObject(scene);
            tree.NodesIterator.DoOperation(find);
            Assert.Equal(scene, tree.GetDataRecordByNode(find.FoundNode));
            Assert.True(find.FoundNode.ParentNode.Expanded);

            // SaveState captures expansion and focus. The collapse and refocus that follow must
            // both be undone by LoadState.
            var state = new TreeListViewState(tree);
            tree.FocusedNode = find.FoundNode;
            state.SaveState();
            find.FoundNode.ParentNode.Collapse();
            tree.FocusedNode = tree.Nodes[0];
            state.LoadState();
            Assert.True(find.FoundNode.ParentNode.Expanded);
            Assert.Equal(find.FoundNode, tree.FocusedNode);

            find.FoundNode.ParentNode.Collapse();
            // ActionSave writes node expansion back to the records, so collapsing the folder
            // clears its TreeOpen.
            tree.NodesIterator.DoLocalOperation(new NodeOperations(TreeAction.ActionSave), tree.Nodes);
            Assert.False(folder.TreeOpen);
        }
    }
}
