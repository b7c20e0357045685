/*
 * Reports this product, its version and its licence or trial status to the update service URL from
 * the application config. It returns the service's answer, or null on any failure.
 */
using System;
using System.Configuration;
using System.Net.Http;
using Atomic.Api;
using Atomic.Api.Models;
using Core.Common;

namespace Scribbler.ApiCalls
{
    public class UpdatesOut
    {
        public string LatestVersion { get; set; }
    }

    public class Updates
    {
        public UpdatesOut CheckForUpdates()
        {
            // Status order is licence first, then a running trial; anything else, including no
            // trial at all, counts as ended.
            var updatesIn = new UpdatesIn
            {
                Product = ProductType.AtomicScribbler,
                Status = UserHelper.ValidLicense ? ProductStatus.AtomicWithSmartEditLicensed
                    : UserHelper.TrialStarted && !UserHelper.TrialOver ? ProductStatus.AtomicWithSmartEditTrialOngoing
                    : ProductStatus.AtomicWithSmartEditTrialEnded,
                Version = AtomicConst.AtomicVersionNumber
            };
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // Blocks on the result; with the 10-second timeout, a slow or absent service
                    // ends in the catch.
                    var response = client.PostAsJsonAsync(ConfigurationManager.AppSettings["UpdateServiceUrl"], updatesIn).Result;
                    if (!response.IsSuccessStatusCode)
                        return null;
                    return response.Content.ReadAsAsync<UpdatesOut>().Result;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return null;
            }
        }
    }
}
