using System.Collections.Generic;
using Core.Common;

namespace Core.Engine
{
    public class ScanObject
    {
        public DocScanner DocScanner { get; } = new DocScanner();

        public PunctuationValidator PuncValidator { get; } = new PunctuationValidator();

        public bool Scan(IEnumerable<ISmartParagraph> paragraphs, ICollection<SmartEditScans> checks, ProjectFiles files)
        {
            if (!UserHelper.CanRunSmartEdit(out _))
            {
                return false;
            }
            DocScanner.Scan(paragraphs, checks, files, PuncValidator);
            return true;
        }
    }
}
