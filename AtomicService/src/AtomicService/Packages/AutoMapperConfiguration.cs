/*
 * Sets up the static AutoMapper configuration, mapping item and stats data models to and from
 * their view models, with ID in member names matched as ItemId.
 */
namespace AtomicService.Packages
{
    using global::AutoMapper;

    using AtomicBiz.View_Models;

    using AtomicDb.Data_Models;

    /// <summary>
    /// The auto mapper configuration.
    /// </summary>
    public static class AutoMapperConfiguration
    {
        #region Public Methods and Operators

        /// <summary>
        /// Initialises my auto mapper settings.
        /// </summary>
        public static void Initialise()
        {
            Mapper.Initialize(
                cfg =>
                    {
                        // Registered before the maps, so it applies to each of them.
                        cfg.ReplaceMemberName("ID", "ItemId");

                        // ReverseMap also adds the view-model-to-data-model direction.
                        cfg.CreateMap<ItemDataModel, TreeItemViewModel>().ReverseMap();
                        cfg.CreateMap<StatsDataModel, DailyStatsViewModel>().ReverseMap();
                    });
        }

        #endregion

    }
}
