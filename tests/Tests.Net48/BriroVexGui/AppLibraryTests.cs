/*
 * Checks that AppLibrarySearchService fetches its articles from the URL in the user's
 * support.config. It also checks that articles are matched to an application by name. A local
 * HttpListener answers the one request with two articles while the library task is pending.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SelraTix.AppLibrary;
using SelraTix.Commons;
using SelraTix.Support;
using Tests.BriroVex;
using Xunit;

namespace Tests.BriroVexGui
{
    [Collection("BriroVex")]
    public class AppLibraryTests
    {
        /// <summary>
        /// The knowledge articles come from the service that support.config names (here a
        /// listener on this machine) and match the application by name.
        /// </summary>
        [Fact]
        public void ArticlesComeFromTheConfiguredServiceAndMatchTheApplicationName()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped so HttpListener can
            // take the number.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var url = $"http://localhost:{((IPEndPoint)socket.LocalEndpoint).Port}/api/GetAppLibrary/";
            socket.Stop();

            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix"));
            // A DataContractSerializer dictionary with one entry, AppLibraryApi, set to the local
            // URL.
            File.WriteAllText(Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix", "support.config"),
                "<ArrayOfKeyValueOfstringanyType xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:x=\"http://www.w3.org/2001/XMLSchema\">"
                + $"<KeyValueOfstringanyType><Key>AppLibraryApi</Key><Value i:type=\"x:string\">{url}</Value></KeyValueOfstringanyType></ArrayOfKeyValueOfstringanyType>");
            // A new SupportSettings is registered so that it reads this file.
            DependencyManager.Register(() => new SupportSettings());

            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                var service = new AppLibrarySearchService();
                // AppLibrary is taken before any answer is sent. GetContext then blocks until the
                // service's request arrives.
                var library = service.AppLibrary;

                var context = server.GetContext();
                var json = Encoding.UTF8.GetBytes("[{\"AppName\":\"Mozilla Firefox\",\"Title\":\"Firefox\",\"Url\":\"https://example.org/ff\"},{\"AppName\":\"7-Zip\",\"Title\":\"7-Zip\",\"Url\":\"https://example.org/7z\"}]");
                context.Response.OutputStream.Write(json, 0, json.Length);
                context.Response.Close();

                Assert.Equal(2, library.Result.Count());
                // A lower-case name followed by version and platform text still matches the first
                // article's AppName, while an application with no article gets none.
                Assert.Equal(new[] { "Firefox" }, service.GetMatchingArticles("mozilla firefox 120.0 (x64 en-US)").Select(a => a.Title));
                Assert.Empty(service.GetMatchingArticles("Notepad++"));
            }
        }
    }
}
