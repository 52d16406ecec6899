/*
 * A knowledge article of the vendor's app library: how to package one application.
 */
using System.Runtime.Serialization;

namespace SelraTix.AppLibrary
{
    [DataContract]
    public class AppLibraryKnowledgeArticle
    {
        /// <summary>
        /// The application the article is about, as its name starts in the uninstall entry.
        /// </summary>
        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
