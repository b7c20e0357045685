namespace Core.Common.Settings
{
    public class EngineSettings
    {
        public ProSettings SmartEditProSettings { get; set; }

        public string ExeFolder { get; set; }
    }
}
