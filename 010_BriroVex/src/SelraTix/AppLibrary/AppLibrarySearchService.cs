/*
 * The knowledge articles of the vendor's app library, fetched once from the service that
 * SupportSettings.AppLibraryApi names. Without an answer the library is empty, so packaging goes
 * on without articles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Support;

namespace SelraTix.AppLibrary
{
    public class AppLibrarySearchService
    {
        private readonly Lazy<Task<IEnumerable<AppLibraryKnowledgeArticle>>> _appLibrary;

        public AppLibrarySearchService()
        {
            _appLibrary = new Lazy<Task<IEnumerable<AppLibraryKnowledgeArticle>>>(() => Load(DependencyManager.Find<SupportSettings>().AppLibraryApi));
        }

        public Task<IEnumerable<AppLibraryKnowledgeArticle>> AppLibrary => _appLibrary.Value;

        /// <summary>
        /// The articles about the application: those whose AppName the name holds, whatever the
        /// case ("Mozilla Firefox (x64 en-US)" matches "Mozilla Firefox"). None while the library
        /// is still loading.
        /// </summary>
        public IEnumerable<AppLibraryKnowledgeArticle> GetMatchingArticles(string name)
        {
            if (name.IsEmpty() || AppLibrary.Status != TaskStatus.RanToCompletion)
            {
                return Enumerable.Empty<AppLibraryKnowledgeArticle>();
            }

            return AppLibrary.Result.Where(a => a.AppName.IsNotEmpty() && name.IndexOf(a.AppName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private static async Task<IEnumerable<AppLibraryKnowledgeArticle>> Load(string api)
        {
            try
            {
                using (var client = new HttpClient())
                using (var stream = await client.GetStreamAsync(api).ConfigureAwait(false))
                {
                    return (AppLibraryKnowledgeArticle[])new DataContractJsonSerializer(typeof(AppLibraryKnowledgeArticle[])).ReadObject(stream);
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is TaskCanceledException || ex is System.Runtime.Serialization.SerializationException)
            {
                Logger.Error("Failed to load the app library from " + api + ".", ex);
                return Enumerable.Empty<AppLibraryKnowledgeArticle>();
            }
        }
    }
}
