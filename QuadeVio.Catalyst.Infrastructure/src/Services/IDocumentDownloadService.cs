using QuadeVio.Catalyst.RealmDomain;
using System;
using System.Collections.Generic;


namespace QuadeVio.Catalyst.Infrastructure.Services
{
    /// <summary>
    /// Interface for downloading documents.
    /// </summary>
    public interface IDocumentDownloadService
    {
        /// <summary>
        /// Gets a value indicating whether this instance is downloaded.
        /// </summary>
        /// <value><c>true</c> if this instance is downloaded; otherwise, <c>false</c>.</value>
        bool IsDownloaded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDocumentDownloadService"/> can connect to internet.
        /// </summary>
        /// <value><c>true</c> if can connect to internet; otherwise, <c>false</c>.</value>
        bool CanConnectToInternet { get; set; }

        /// <summary>
        /// Download the specfied Document.
        /// </summary>
        /// <param name="document">Document.</param>
        /// <param name="authToken">Authentication token.</param>
        /// <param name="SASToken">SAS tokens.</param>
        void Download(Document document, string authToken, Dictionary<Guid, string> SASToken);
    }
}
