/*
 * Holds the shared vocabulary of the program: enumerations for item kinds, sections, statuses,
 * licensing, logging, folders and text checks, plus static classes of string and number constants
 * naming files, folders, meta keys and limits. None of these members has behavior; other code
 * reads the values, for example GeneralHelper.GetOsFolder takes an OsFolders value. Enums without
 * explicit values number from zero in declaration order, so inserting a member shifts every later
 * value. Enums with explicit values keep their integers when members are reordered.
 */
using System.ComponentModel;

namespace Core.Common
{
    /// <summary>
    /// Numbered implicitly from Unhandled = 0, so a default or unset value reads as Unhandled and,
    /// for example, Zip is 15. Group names such as Sound, Video and Image sit in the same list as
    /// single formats such as MP3, JPG and PNG.
    /// </summary>
    public enum AddedFileTypes
    {
        Unhandled,
        Dat,
        Db,
        Epub,
        Exe,
        Html,
        Js,
        Pdf,
        PowerPoint,
        Rar,
        Raw,
        Tgz,
        Sound,
        Excel,
        Xml,
        Zip,
        Video,
        Image,
        CSV,
        LIFE,
        MIND,
        TXT,
        JPG,
        JPEG,
        GIF,
        PNG,
        TIF,
        BMP,
        MP3,
        M4A,
        WAV,
        AVI,
        MP4,
        WMV
    }

    /// <summary>
    /// Unknown is declared last, so default(AppType) is Word (0), not Unknown, and a newly created
    /// field of this type does not read as unknown.
    /// </summary>
    public enum AppType
    {
        Word,
        AtomicScribbler,
        Unknown
    }

    public enum AtomicAction
    {
        Open,
        Delete
    }

    public static class AtomicConst
    {
        /// <summary>
        /// The project list uses the same "=" character between key and value in its Name= and
        /// Folder= lines.
        /// </summary>
        public const string Delim = "=";

        /// <summary>
        /// Several constants share text: DbCharacters and Characters are both "Characters", and
        /// likewise DbLocations/Locations and DbPlanning/Planning. Comparing a string against these
        /// values therefore cannot tell which constant produced it.
        /// </summary>
        public const string DbFragments = "Fragments";
        public const string DbResearch = "Research";
        public const string DbCharacters = "Characters";
        public const string DbLocations = "Locations";
        public const string DbPlanning = "Planning";
        public const string Documents = "Documents";
        public const string Notes = "Notes";
        public const string Files = "Files";
        public const string Characters = "Characters";
        public const string Planning = "Planning";
        public const string Locations = "Locations";
        public const string Trash = "Trash";
        public const string DbFolder = ".atomic";
        public const string DbName = "atomic.meta";
        public const string DbBackups = "Backups";
        public const string AtomicVersionNumber = "4.3";

        public const string HiddenFolderAs = "MS23";
        public const string AtomicTrialStartDate = "dtyhu.setr";
        public const string AtomicLicenseFile = "aslcf.selc";

        public const string AtomicProductName = "AtomicScribbler";
        public const string AtomicName = "Atomic Scribbler";
        public const string AtomicLogFile = "atomiclog";

        public const string DefaultBookName = "Atomic Scribbler Project";
        /// <summary>
        /// Each extension includes the leading dot, the same dotted form Path.GetExtension returns,
        /// so it can be appended directly to a base name.
        /// </summary>
        public const string FileDoc = ".doc";
        public const string FileDocx = ".docx";
        public const string FileRtf = ".rtf";
        public const string FileOdt = ".odt";
        public const string FileTxt = ".txt";
        public const string FilePdf = ".pdf";
        public const string FileHtml = ".html";

        public const string P4Ext = ".drn";

        public const string LogFile = "AtomicLog";

        /// <summary>
        /// Has the same text as SmartEditConst.SewSettingsFile; only the folder each sits in can
        /// keep files with these names apart.
        /// </summary>
        public const string SettingsFile = "settings.dat";
        public const string FirstOpenedSignalFile = "first.sig";
        public const string FolderWritableSignalFile = "writable.sig";
        public const string SampleProjectFolder = "Sample Atomic Project";
        public const string AtomicFolderFile = "atomic.scribbler";
        public const string RecentBooksList = "recentbooks.txt";
        public const string FindInFilesList = "findlist.txt";

        public const string ScribblerExe = "Scribbler.exe";
        public const string AtomicScribblerExe = "AtomicScribbler.exe";

        public const string AutoCorrectFile = "acr.dat";
        public const string PageFourNotebookFile = "filesini.xml";

        public const string DefaultFontName = "Calibri";
        public const float DefaultFontSize = 11;

        public const int MaxDatabaseBackups = 10;

        public const int MaxLogFiles = 3;

        public const string SmartEditLicenseFile = "SmartEditLicense.rtf";

        public const string URLWebsite = "https://www.writing-app.example";
        public const string URLGetHelp = "https://www.writing-app.example/Home/GetHelp/";
        public const string URLBlog = "https://www.writing-app.example/Blog/";
        public const string URLDownload = "https://www.writing-app.example/Home/DownloadRelease/";
        public const string URLForum = "https://forum.writing-app.example";
        public const string URLBuy = "https://www.editor-app.example/Home/Buy/";
        public const string URLShortcuts = "https://www.writing-app.example/Manual/Page/Shortcuts/";
        public const string URLMailingList = "https://www.writing-app.example/Home/MailingList/"; 
    }

    /// <summary>
    /// None is 0, the default. The other members name punctuation and spacing forms, with quotes
    /// and apostrophes each in a curly and a straight variant.
    /// </summary>
    public enum DocumentProperties
    {
        None,
        CurlyQuotes,
        StraightQuotes,
        CurlyApostrophes,
        StraightApostrophy,
        EmDash,
        EnDash,
        Hyphen,
        ExclamationMark,
        ConsecutiveMarks,
        ThreePeriods,
        DoubleSpace,
        SpaceBeforePunctuation,
        SpaceBeforeDash,
        SemiColon,
        Colon
    }

    /// <summary>
    /// Starts at 1 and skips 8 and 9 before FileOther = 10. As a result, default(FileType), which
    /// is 0, matches no member, and casting 8 or 9 yields an unnamed value for which Enum.IsDefined
    /// returns false.
    /// </summary>
    public enum FileType
    {
        FileDocx = 1,
        FileOdt = 2,
        FileRtf = 3,
        FileText = 4,
        FileDoc = 5,
        FilePdf = 6,
        FileHtml = 7,
        FileOther = 10
    }

    /// <summary>
    /// Numbered 1 to 6 with no zero member, so an unset value is 0 and matches none of the six.
    /// </summary>
    public enum ItemColor
    {
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6
    }

    /// <summary>
    /// Recent = 8 follows the seven content sections; as with FileType, 0 is not a member.
    /// </summary>
    public enum ItemSection
    {
        Book = 1,
        Characters = 2,
        Locations = 3,
        Planning = 4,
        Fragments = 5,
        Research = 6,
        Notes = 7,
        Recent = 8
    }

    /// <summary>
    /// Trash = 2 is declared after ReadOnly = 3. Only the values matter, and Enum.GetValues lists
    /// the members by value as Active, Trash, ReadOnly.
    /// </summary>
    public enum ItemStatus
    {
        Active = 1,
        ReadOnly=3,
        Trash = 2
    }

    /// <summary>
    /// Book = 0, so an unset ItemType reads as Book; the values 0 to 9 run without gaps.
    /// </summary>
    public enum ItemType
    {
        Book = 0,
        Folder = 1,
        Scene = 2,
        Note = 3,
        BookmarkInt = 4,
        BookmarkExt = 5,
        File = 6,
        Character = 7,
        Location = 8,
        Image = 9
    }

    /// <summary>
    /// AddIn is 0, so an uninitialized status reads as AddIn, not Invalid.
    /// </summary>
    public enum LicenseStatus
    {
        AddIn = 0,
        Pro = 1,
        Invalid = 2
    }

    public enum Logtype
    {
        LogStandard,
        LogDebug,
        Error,
        Info
    }

    public static class Messages
    {
        public const string CannotSave =
            "There was a problem saving your work. Ensure that no other software is accessing your project, then try again.";
    }

    /// <summary>
    /// The text of each key equals the name of its constant, so nameof(MetaValues.BookCreationDate)
    /// gives the same string.
    /// </summary>
    public static class MetaValues
    {
        public const string CurrentAtomicVersion = "CurrentAtomicVersion";
        public const string BookCreationDate = "BookCreationDate";
        public const string BookAutoAction = "BookAutoAction";
    }

    /// <summary>
    /// GeneralHelper.GetOsFolder maps these to paths. The callers shown here append file names
    /// straight onto its result without inserting a separator, for example MyDocsSewProProjects
    /// plus "projects.txt".
    /// </summary>
    public enum OsFolders
    {
        MyDocs,
        MyDocsAs,
        MyDocsSew,
        MyDocsSewPro,
        MyDocsSewProProjects,
        MyPictures,
        AppDataAs,
        AppDataSew,
        HiddenFolderAs,
        HiddenMetaFolder,
        HiddenFolderSew
    }

    public static class SmartEditConst
    {
        public const string SewExtensionKey1 = "HTWQP7B4DF2NP";
        public const string SewExtensionKey2 = "JQV6L95CX2USQ";
        public const string SewTrialStartDate = "sefq2.setr";
        public const string SewLicenseFile = "lcf.selc";
        public const int SewTrialDays = 10;
        public const string SewProLogoFile = "logo.png";
        public const string SewSettingsFile = "settings.dat";

        public const string SeAtomicSettingsFile = "sesettings.dat";

        /// <summary>
        /// SewMajorVersion and SewVersionUpgradeTo both hold 6, the whole-number part of this
        /// float.
        /// </summary>
        public const float SewVersionNumber = 6.4f;
        public const int SewMajorVersion = 6;
        public const int SewVersionUpgradeTo = 6;
        public const string SEWProductName = "SmartEditForWord";
        public const string SampleLogoFile = "sample-logo.png";

        /// <summary>
        /// Its text is the phrase "No Active Project", not a project or folder name.
        /// </summary>
        public const string SmartEditActiveProject = "No Active Project";
        /// <summary>
        /// Has the same text as the file name SmartEditProProjectsList reads and writes, though
        /// that class spells the name as a literal.
        /// </summary>
        public const string SmartEditProjectsFile = "projects.txt";
        public const string SmartEditProjects = "Projects";
        public const string SmartEditProjectFolder = "SmartEdit Project";

        public const string SmartEditName = "SmartEdit for Word";
        public const string SmartEditPro = "SmartEdit Pro";

        public const string HiddenFolderSew = "Bwse";
        public const string SmartEditLogFile = "smarteditlog";

        /// <summary>
        /// Files ending in .sefl pair by topic with the .txt names below, for example ClichesFile
        /// with IgClichesFile and ProfanityFile with IgProfanityFile.
        /// </summary>
        public const string AdverbsFile = "adverbs.sefl";
        public const string ClichesFile = "cliches.sefl";
        public const string TagsFile = "dialogtags.sefl";
        public const string IgnoredNames = "ignorenames.sefl";
        public const string ProfanityFile = "prof.sefl";
        public const string ForeignWordsFile = "foreign.sefl";
        public const string MisspellingsFile = "misspellings.sefl";
        public const string RedundenciesFile = "red.sefl";

        public const string IgPhrasessFile = "ignoredphrases.txt";
        public const string IgWordsFile = "ignoredwords.txt";
        public const string IgAdverbssFile = "ignoredadverbs.txt";
        public const string IgMisusedWordsFile = "ignoredmisusedwords.txt";
        public const string IgClichesFile = "ignoredcliches.txt";
        public const string IgRedundanciesFile = "ignoredredundancies.txt";
        public const string IgProperNounsFile = "ignoredpropernouns.txt";
        public const string IgAcronymsFile = "ignoredacronyms.txt";
        public const string IgProfanityFile = "ignoredprofanity.txt";
        public const string IgForeignWordsFile = "ignoredforeignwords.txt";
        public const string IgTagsFile = "ignoreddialogtags.txt";
        public const string IgSentenceStartersFile = "ignoredsentencestarters.txt";

        public const string MonitoredWordsFile = "monitoredwords.txt";

        public const string HomeURL = "https://www.editor-app.example/"; 
        public const string DownloadPage = "https://www.editor-app.example/Home/DownloadRelease/";
        public const string BuyURL = "https://www.editor-app.example/Home/Buy/";
        public const string HelpURL = "https://www.editor-app.example/Home/GetHelp/";
        public const string ContactURL = "https://www.editor-app.example/Contact/";
        public const string BWURL = "http://www.software-vendor.example";
        public const string ForumsURL = "https://forum.writing-app.example/c/smartedit";
        public const string KnowledgeBaseURL = "https://www.editor-app.example/Manual/";
        public const string KnowledgeBaseURL1 = "https://www.editor-app.example/Manual/Page/GettingStarted/";
        public const string KnowledgeBaseURL2 = "https://www.editor-app.example/Manual/Page/SmartEditChecks/";
        public const string KnowledgeBaseURL3 = "https://www.editor-app.example/Manual/Page/SentencePunctuation/";
        public const string KnowledgeBaseURL4 = "https://editor-app.example/Manual/Page/SmartEditPro/";
        public const string MailingListURL = "https://www.editor-app.example/Home/MailingList/"; 
    }

    public enum SmartEditProduct
    {
        Desktop,
        AddinCreative,
        AddinCreativePlus,
        AddinPro,
        AddinEnterprise,
        AddinAtomic
    }

    /// <summary>
    /// Members number from None = 0 through SentenceLength = 17 in declaration order. Monitered
    /// keeps that spelling, so string lookups such as Enum.Parse must use it as written.
    /// </summary>
    public enum SmartEditScans
    {
        None,
        Words,
        Phrases,
        Cliches,
        Tags,
        Adverbs,
        Monitered,
        Filter,
        Profanity,
        Foreign,
        Homonym,
        Punctuation,
        Sentences,
        SentenceStarter,
        ProperNouns,
        Acronyms,
        Redundancies,
        SentenceLength
    }

    public enum SmartEditScope
    {
        Scene,
        Folder,
        Document
    }

    public enum SmartEditSplash
    {
        None,
        Website,
        Forums,
        UpdateLicense,
        Buy,
        Updates
    }

    public enum SmartEditTaskPanes
    {
        Left,
        Bottom,
        All
    }

    /// <summary>
    /// Licensed is 0, so an unset user type reads as Licensed rather than Trial or Expired.
    /// </summary>
    public enum SmartEditUserType
    {
        Licensed,
        Pro,
        Trial,
        Expired
    }

    public enum SwitchRibbonAction
    {
        WordProcessor,
        Project
    }

}
