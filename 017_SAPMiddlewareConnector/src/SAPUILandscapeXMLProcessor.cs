/*
 * Finds landscape XML files through an environment variable, registry values and the
 * application-data folder, then loads them along with every file they include. It collects their
 * service, message-server and router entries into static collections. loadConfig drives the flow:
 * getXMLLocation supplies the starting paths, addToWaitingQueue loads each unseen path into a
 * queue, and parseXML drains that queue while processIncludes appends more documents. getIniValues
 * then copies one service entry into caller-supplied byte buffers through setStringValue,
 * resolving its references against the message-server and router maps. All state is static and
 * shared by every caller, so loadConfig must run before getIniValues, and each index must be below
 * the count loadConfig returned.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SAP.Middleware.Connector
{

    /// <summary>
    /// SAPUILandscapeXMLProcessor for parsing XML information and loading into client.  
    /// </summary>
    internal class SAPUILandscapeXMLProcessor
    {
        /// <summary>
        /// Paths already queued, compared as exact strings. Checking this list before loading stops
        /// a file that is included twice, or that includes itself by the same path, from being
        /// parsed again.
        /// </summary>
        private static List<string> uniqueFileNames = new List<string>();
        /// <summary>
        /// Documents that are loaded but not yet parsed. loadConfig dequeues them in first-in
        /// order, and parsing may enqueue further included documents while it runs.
        /// </summary>
        private static Queue<XmlDocument> xmlFiles = new Queue<XmlDocument>();

        /// <summary>
        /// Every SAPGUI service entry, in parse order. An entry's position in this list is the
        /// index that getIniValues takes.
        /// </summary>
        private static List<XMLSystemInfo> services = new List<XMLSystemInfo>();
        /// <summary>
        /// Message servers keyed by their uuid attribute, which service entries reference through
        /// msid. A later entry with the same uuid replaces the earlier one.
        /// </summary>
        private static Dictionary<String, XMLServerInfo> messageServers = new Dictionary<string, XMLServerInfo>();
        /// <summary>
        /// Routers keyed by their uuid attribute, which the routerid attribute of services and
        /// message servers references. A later entry with the same uuid replaces the earlier one.
        /// </summary>
        private static Dictionary<String, XMLRouterInfo> routers = new Dictionary<string, XMLRouterInfo>();

        /// <summary>
        /// Loads a path and enqueues its document only the first time that exact string is seen.
        /// The path is recorded before Load runs. If Load throws for a missing or malformed file,
        /// the exception reaches the caller, and a later call with the same string does nothing.
        /// </summary>
        internal static void addToWaitingQueue(String filePath)
        {
            if (!uniqueFileNames.Contains(filePath))
            {
                uniqueFileNames.Add(filePath);
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources such as DTDs or
                // external entities that the file references.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);

                xmlFiles.Enqueue(xmlDoc);
            }
        }

        /// <summary>
        /// Returns the landscape files to load in precedence order, or null when none is found. A
        /// usable environment variable decides the result on its own. Otherwise the local and
        /// global files, the server file and the core server file are gathered from the registry
        /// and the application-data folder. regKeyPrefix is prepended to the registry key path, for
        /// example "SOFTWARE\\" or "SOFTWARE\\Wow6432Node\\".
        /// </summary>
        internal static String[] getXMLLocation(String regKeyPrefix)
        {
            RegistryKey key;
            string[] filesToLoad = null;

            // check the environment variable first
            string varValue = Environment.GetEnvironmentVariable("SAPLOGON_LSXML_FILE");
            // An empty or unset variable skips straight to the registry search.
            if (!String.IsNullOrEmpty(varValue))
            {
                varValue = Environment.ExpandEnvironmentVariables(varValue.Trim());
                // When the variable names a directory, only the two fixed file names inside it are
                // looked for. The local file comes before the global file when both exist.
                if (Directory.Exists(varValue))
                {
                    String localFilePath = Path.Combine(varValue, "SAPUILandscape.xml");
                    String globalFilePath = Path.Combine(varValue, "SAPUILandscapeGlobal.xml");
                    if (File.Exists(localFilePath))
                    {
                        if (File.Exists(globalFilePath))
                        {
                            filesToLoad = new String[2];
                            filesToLoad[0] = localFilePath;
                            filesToLoad[1] = globalFilePath;
                        }
                        else
                        {
                            filesToLoad = new String[1];
                            filesToLoad[0] = localFilePath;
                        }
                    }
                    else if (File.Exists(globalFilePath))
                    {
                        filesToLoad = new String[1];
                        filesToLoad[0] = globalFilePath;
                    }
                }

                // The directory may have held neither file, or the value may not be a directory at
                // all. In that case the value may still be a file path; if it is not, control
                // falls through to the registry search below.
                if (filesToLoad != null)
                {
                    return filesToLoad;
                }
                else if (File.Exists(varValue))
                {
                    // load "varValue" then "varValue - "SAPUILandscape.xml" + "SAPUILandscapeGlobal.xml""
                    if (varValue.EndsWith("SAPUILandscape.xml"))
                    {
                        // Dropping the last four characters removes the ".xml" extension before
                        // "Global.xml" is appended. The EndsWith test is case-sensitive, so a file
                        // whose name is spelled any other way is loaded alone.
                        String globalFilePath = varValue.Substring(0, varValue.Length - 4) + "Global.xml"; // "SAPUILandscape.xml" => "SAPUILandscapeGlobal.xml"
                        if (File.Exists(globalFilePath))
                        {
                            filesToLoad = new String[2];
                            filesToLoad[0] = varValue;
                            filesToLoad[1] = globalFilePath;
                        }
                    }
                    // Reached when the name does not match or the global file is missing; the
                    // named file is then the whole result.
                    if (filesToLoad == null)
                    {
                        filesToLoad = new String[1];
                        filesToLoad[0] = varValue;
                    }
                    return filesToLoad;
                }
                //else - fallback to local filesystem / registry
            }

            // The registry and folder search fills these three, and each stays null when nothing
            // usable is found.
            String localFile = null;
            String globalFile = null;
            String pathConfigFilesLocal = null;

            /* 1. Check HKCU/HKLM\Software\SAP\SAPLogon\Options\PathConfigFilesLocal
             * HKCU has precedence over HKLM. Both the local and the global file are taken from that directory.
             * The first found value is used: search order is HKCU / HKLM
            */
            {
                String keyPath = "SAP\\SAPLogon\\Options";
                
                // (1.1) is there a local file?
                key = Registry.CurrentUser.OpenSubKey(regKeyPrefix + keyPath);
                if(key != null) {
                    // GetValue yields null when the value is absent, which sends the search on to
                    // HKLM.
                    pathConfigFilesLocal = (String) key.GetValue("PathConfigFilesLocal", null);
                    key.Close();
                }
                // HKLM is asked only when HKCU gave no value or gave a path that is not an
                // existing directory. An existing HKCU directory therefore always wins.
                if (pathConfigFilesLocal == null || !Directory.Exists(pathConfigFilesLocal))
                {
                    key = Registry.LocalMachine.OpenSubKey(regKeyPrefix + keyPath);
                    if(key != null) {
                        pathConfigFilesLocal = (String) key.GetValue("PathConfigFilesLocal", null);
                        key.Close();
                    }
                }
                // Both file paths come from the same directory; whether each file exists is
                // checked further down.
                if (pathConfigFilesLocal != null && Directory.Exists(pathConfigFilesLocal))
                {
                    localFile = Path.Combine(pathConfigFilesLocal, "SAPUILandscape.xml");
                    globalFile = Path.Combine(pathConfigFilesLocal, "SAPUILandscapeGlobal.xml");
                }

                /* (1.2) In case no local file exists, retrieve the common file location
                 * hard-coded value, i.e. "%APPDATA%\SAP\Common\SAPUILandscape.xml", "%APPDATA%\SAP\Common\SAPUILandscapeGlobal.xml"
                 */
                if (localFile == null)
                { 
                    // Used only when no registry directory was usable. The two files in the
                    // SAP\Common subfolder of the user's application-data folder then become the
                    // candidates.
                    localFile = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP"), "Common"), "SAPUILandscape.xml");
                    globalFile = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP"), "Common"), "SAPUILandscapeGlobal.xml" );
                }

                // unset file paths if those are not existing in the file system
                if (!File.Exists(localFile))
                {
                    // Missing files are dropped one by one, so the result may hold just one of the
                    // pair.
                    localFile = null;
                }

                if (!File.Exists(globalFile))
                {
                    globalFile = null;
                }
            }

            /* 2. Check HKCU/HKLM\Software\SAP\SAPLogon\Options\LandscapeFileOnServer
             * HKCU has precedence over HKLM if both are present.
             * The first found value is used: search order is HKCU / HKLM
            */
            String serverFile = null;
            {
                // The registry lookup depends on bitness because of Wow6432Node redirection,
                // so the given prefix is asked first and the other one afterwards.
                String otherPrefix;
                if (regKeyPrefix.Equals("SOFTWARE\\Wow6432Node\\"))
                {
                    otherPrefix = "SOFTWARE\\";
                }
                else
                {
                    otherPrefix = "SOFTWARE\\Wow6432Node\\";
                }
					 
                String keyPath = "SAP\\SAPLogon\\Options";
                // Search order is HKCU then HKLM under the given prefix, then HKCU then HKLM under
                // the other prefix. Each step runs only while the value is still null or empty.
                // The server path is not checked for existence.
                key = Registry.CurrentUser.OpenSubKey(regKeyPrefix + keyPath);
                if (key != null)
                {
                    serverFile = (String)key.GetValue("LandscapeFileOnServer", null);
                    key.Close();
                }

                if (String.IsNullOrEmpty(serverFile))
                {
                    key = Registry.LocalMachine.OpenSubKey(regKeyPrefix + keyPath);
                    if (key != null)
                    {
                        serverFile = (String)key.GetValue("LandscapeFileOnServer", null);
                        key.Close();
                    }
                }
                
                if (String.IsNullOrEmpty(serverFile))
                {
                    key = Registry.CurrentUser.OpenSubKey(otherPrefix + keyPath);
                    if (key != null)
                    {
                        serverFile = (String)key.GetValue("LandscapeFileOnServer", null);
                        key.Close();
                    }
                    
                    if (String.IsNullOrEmpty(serverFile))
                    {
                        key = Registry.LocalMachine.OpenSubKey(otherPrefix + keyPath);
                        if (key != null)
                        {
                            serverFile = (String)key.GetValue("LandscapeFileOnServer", null);
                            key.Close();
                        }
                    }
                }
            }

            /* 3. Check HKLM/HKCU\Software\SAP\SAPLogon\Options\CoreLandscapeFileOnServer
             * For some reason, HKLM has precedence over HKCU if both are present.
             * The first found value is used: search order is HKLM / HKCU
            */
            String coreServerFile = null;
            {
                // The registry lookup depends on bitness because of Wow6432Node redirection,
                // so the given prefix is asked first and the other one afterwards.
                String otherPrefix;
                if (regKeyPrefix.Equals("SOFTWARE\\Wow6432Node\\"))
                {
                    otherPrefix = "SOFTWARE\\";
                }
                else
                {
                    otherPrefix = "SOFTWARE\\Wow6432Node\\";
                }
					 
                String keyPath = "SAP\\SAPLogon\\Options";
                // As with the server file, the given prefix is searched before the other prefix.
                // This path is also taken as it stands, without checking that the file exists.
                key = Registry.LocalMachine.OpenSubKey(regKeyPrefix + keyPath);
                if (key != null)
                {
                    coreServerFile = (String)key.GetValue("CoreLandscapeFileOnServer", null);
                    key.Close();
                }

                if (String.IsNullOrEmpty(coreServerFile))
                {
                    key = Registry.CurrentUser.OpenSubKey(regKeyPrefix + keyPath);
                    if (key != null)
                    {
                        coreServerFile = (String)key.GetValue("CoreLandscapeFileOnServer", null);
                        key.Close();
                    }
                }

                if (String.IsNullOrEmpty(coreServerFile))
                {
                    key = Registry.LocalMachine.OpenSubKey(otherPrefix + keyPath);
                    if (key != null)
                    {
                        coreServerFile = (String)key.GetValue("CoreLandscapeFileOnServer", null);
                        key.Close();
                    }
                    
                    if (String.IsNullOrEmpty(coreServerFile))
                    {
                        key = Registry.CurrentUser.OpenSubKey(otherPrefix + keyPath);
                        if (key != null)
                        {
                            coreServerFile = (String)key.GetValue("CoreLandscapeFileOnServer", null);
                            key.Close();
                        }
                    }
                }
            }

            // (4) delivering result
            int fileCount = 0;
            // fileCount sizes the result exactly, and pos tracks the next free slot, so the
            // returned array has no null gaps.
            int pos = 0;

            if (localFile != null)
            {
                ++fileCount;
            }
            if (globalFile != null)
            {
                ++fileCount;
            }
            if (!String.IsNullOrEmpty(serverFile))
            {
                ++fileCount;
            }
            if (!String.IsNullOrEmpty(coreServerFile))
            {
                ++fileCount;
            }
            // Null, not an empty array, signals that nothing was found; loadConfig checks for it.
            if (fileCount == 0)
            {
                return null;
            }

            // Example: no local file, a global file, a server path and an empty core value give
            // fileCount 2 and the array {global, server}.
            filesToLoad = new String[fileCount];
            /* Order of precedence:
             *  1.  local landscape file
             *  2.  global landscape file
             *  3.  landscape file on server
             *  4.  core landscape file on server
             */
            if (localFile != null)
            {
                filesToLoad[0] = localFile;
                // The local file, when present, is always first, so filesToLoad[0] is the path
                // loadConfig reports back as the root location.
                pos = 1;
            }

            if (globalFile != null)
            {
                filesToLoad[pos] = globalFile;
                pos++;
            }

            if (!String.IsNullOrEmpty(serverFile))
            {
                filesToLoad[pos] = serverFile;
                pos++;
            }

            if (!String.IsNullOrEmpty(coreServerFile))
            {
                // pos is not advanced here because nothing follows the last slot.
                filesToLoad[pos] = coreServerFile;
            }

            return filesToLoad;
        }

        /// <summary>
        /// Loads the landscape XML files.
        /// </summary>
        /// <param name="rootLocation">space to fill the loaded XML file location, or the error text</param>
        /// <returns>number of detected systems, or negative value on error</returns>
        internal static int loadConfig(String regKeyPrefix, System.Text.StringBuilder rootLocation)
        {
            // On success rootLocation receives the first path returned here. On any failure it
            // receives a message instead and -1 is returned, so the caller tells the two cases
            // apart by the return value.
            String[] filepaths = getXMLLocation(regKeyPrefix);
            if (filepaths == null)
            {
                rootLocation.Append("Unable to find landscape XML file");
                return -1;
            }

            try
            {
                for (int i = 0; i < filepaths.Length; ++i)
                {
                    // Documents are only loaded here. Parsing waits until all starting files are
                    // queued, so they are parsed in the order getXMLLocation returned them.
                    addToWaitingQueue(filepaths[i]); // fill the queue for topologic sorting
                }

                /**
                 * nested-include-elements are removed from the queue again, increasing the number of processed xml documents
                 * after each iteration until all references are resolved.
                 */
                XmlDocument currXmlFile = null;
                // parseXML may enqueue included documents, so the queue can grow during this loop.
                // The loop ends once every reachable file whose path was not seen before has been
                // parsed.
                while (xmlFiles.Count > 0)
                {
                    currXmlFile = xmlFiles.Dequeue();
                    parseXML(currXmlFile);
                }

                rootLocation.Append(filepaths[0]);   // return the first XML file path
                // The count covers all entries in the static services list, including those from
                // included files.
                return services.Count;
            }
            catch (Exception ex)
            {
               // Any exception from loading or parsing ends up here, such as a missing file,
               // malformed XML, a wrong root element or a non-numeric include index. Entries
               // collected before the failure remain in the static collections.
               rootLocation.Append(ex.Message);
               return -1;
            }
          }

        /// <summary>
        /// Copies service entry number index into fixed-size, caller-owned byte buffers as
        /// zero-terminated single-byte strings. It returns 0 on success, or -1 with a message in
        /// error. The sizes passed to setStringValue are the buffer sizes the caller must provide,
        /// for example 128 for name and 4096 for error. Buffers for absent values are left
        /// untouched.
        /// </summary>
        internal unsafe static int getIniValues(int index, 
            byte* name, byte* sysID, byte* serverHost, byte* sysNo_service, byte* logonGroup, byte* sapRouter, byte* codepage, byte* sncQop, byte* sncPartnerName, byte* sncMode, byte* sncNoSSO, byte* error)
        {
            XMLSystemInfo sysInfo = services[index];
            XMLServerInfo ms = null;
            XMLRouterInfo rt = null;

            // Validation stops at the first problem it finds; name and server are required for
            // both logon kinds.
            if (String.IsNullOrEmpty(sysInfo.Name))
            {
               setStringValue(error, 4096, "Found invalid entry in \"Services\": no \"name\" attribute.");
               return -1;
            }

            if (String.IsNullOrEmpty(sysInfo.Server))
            {
               setStringValue(error, 4096, "Found invalid entry " + sysInfo.Name + " in \"Services\": \"server\" attribute is null.");
               return -1;
            }

            setStringValue(name, 128, sysInfo.Name);

            // Mode "1" means the server attribute holds a host and a system number. Any other
            // mode, including none, is treated as group logon through a message server.
            if (sysInfo.Mode != null && sysInfo.Mode.Equals("1"))
            {
                String hostname, systemnumber;
                int colonIndex = sysInfo.Server.IndexOf(":");
                // The colon must not be the first character and must leave at least two characters
                // after it. Example: "app1:00" has length 7 and its colon at 4, which lies within
                // 1..5, giving host "app1" and system number "00".
                if (colonIndex < 1 || colonIndex > (sysInfo.Server.Length - 2))
                {
                    setStringValue(error, 4096, "Entry " + sysInfo.Name + " has invalid format in \"server\" attribute: " + sysInfo.Server + ".");
                    return -1;
                }

                hostname = sysInfo.Server.Substring(0, colonIndex);
                // The system number is always the last two characters, whatever lies between them
                // and the colon, so "h:1234" yields "34".
                systemnumber = sysInfo.Server.Substring(sysInfo.Server.Length - 2);
                // For direct logon, writing a single zero byte makes the logon group an empty
                // string, and the system ID comes from the service's own systemid attribute.
                setStringValue(serverHost, 1024, hostname);
                setStringValue(sysNo_service, 40, systemnumber);
                *logonGroup = 0;
                setStringValue(sysID, 6, sysInfo.SystemID);
            }
            else
            {
                // In group logon, msid must match the uuid of a loaded message server.
                if (String.IsNullOrEmpty(sysInfo.MSId))
                {
                    setStringValue(error, 4096, "Entry " + sysInfo.Name + " uses Group Logon, but \"msid\" attribute is null.");
                    return -1;
                }

                if (messageServers.TryGetValue(sysInfo.MSId, out ms))
                {
                    // The message server's host and port fill the connection fields. The service's
                    // server attribute is reused as the logon group name, and the message server's
                    // name fills the system ID.
                    setStringValue(serverHost, 1024, ms.Host);
                    setStringValue(sysNo_service, 40, ms.Port);
                    setStringValue(logonGroup, 40, sysInfo.Server);

                    // A router on the message server is written first; a router on the service
                    // itself, checked below, overwrites it. An unknown router id is skipped
                    // without an error.
                    if (!String.IsNullOrEmpty(ms.RouterId))
                    {
                        if (routers.TryGetValue(ms.RouterId, out rt))
                        {
                            setStringValue(sapRouter, 1024, rt.Router);
                        }
                    }

                    setStringValue(sysID, 6, ms.Name);
                }
                else
                {
                    setStringValue(error, 4096, "Entry " + sysInfo.Name + " uses Group Logon, but no message server found for \"msid=" + sysInfo.MSId +"\".");
                    return -1;
                }
            }

            // This applies to both logon kinds. It wins over any message-server router because it
            // is written last.
            if (!String.IsNullOrEmpty(sysInfo.RouterId))
            {
                if (routers.TryGetValue(sysInfo.RouterId, out rt))
                {
                    setStringValue(sapRouter, 1024, rt.Router);
                }
           
            }

            if(!String.IsNullOrEmpty(sysInfo.Codepage))
            {
                // The 5-byte buffer holds at most four characters plus the terminator.
                setStringValue(codepage, 5, sysInfo.Codepage);
            }

            // A missing sncop attribute or the value "-1" leaves every SNC buffer untouched.
            // Otherwise the first character of sncop goes to sncQop. sncMode becomes '0' only for
            // the exact value "0" and '1' for anything else. sncnosso, if present, contributes its
            // first character.
            if (sysInfo.SncChoice != null && !sysInfo.SncChoice.Equals("-1"))
            {
                *sncQop = (byte) sysInfo.SncChoice[0];
                if (String.IsNullOrEmpty(sysInfo.SncName))
                {
                    setStringValue(error, 4096, "Entry " + sysInfo.Name + " uses SNC, but \"sncname\" attribute is null.");
                    return -1;
                }

                setStringValue(sncPartnerName, 256, sysInfo.SncName);
                *sncMode = (byte)(sysInfo.SncChoice.Equals("0") ? '0' : '1');

                if (sysInfo.SncNoSSO != null)
                {
                    *sncNoSSO = (byte)sysInfo.SncNoSSO[0];
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the document element only when it is named Landscape, compared case-sensitively.
        /// Otherwise it throws with the document's base URI, which loadConfig turns into an error
        /// message.
        /// </summary>
        internal static XmlNode getXMLRoot(XmlDocument doc)
        {
            XmlNode root = doc.DocumentElement;
            if (root != null && root.Name.Equals("Landscape"))
            {
                return root;
            }

            throw new Exception("Invalid format of landscape XML file " + doc.BaseURI); 
        }

        /// <summary>
        /// Handles top-level children in document order and ignores any with other names. Includes
        /// are only queued, so entries from an included document are added after every entry of the
        /// current one.
        /// </summary>
        internal static void parseXML(XmlDocument doc)
        {
            XmlNodeList nodes = getXMLRoot(doc).ChildNodes;
            for(int i=0, max=nodes.Count; i<max; ++i)
            {
                XmlNode node = nodes.Item(i);
                if (node.Name.Equals("Includes"))
                {
                    processIncludes(node);
                }
                else if (node.Name.Equals("Services"))
                {
                    processServices(node);
                }
                else if (node.Name.Equals("Messageservers"))
                {
                    processMSs(node);
                }
                else if (node.Name.Equals("Routers"))
                {
                    processRouters(node);
                }
            }
        }

        /// <summary>
        /// Collects the include elements, sorts them by their index attribute and queues each url.
        /// A missing index counts as 0, and a non-numeric one makes int.Parse throw.
        /// </summary>
        internal static void processIncludes(XmlNode node)
        {
            if (node.HasChildNodes)
            {
                LinkedList<XMLIncludeInfo> ordered = new LinkedList<XMLIncludeInfo>();

                // add Includes in their stated order
                foreach (XmlNode mNode in node.ChildNodes)
                {
                    if (mNode.NodeType != XmlNodeType.Element)
                        continue;

                    XMLIncludeInfo info = new XMLIncludeInfo();
                    info.url = mNode.Attributes["url"].Value;
                    info.index = mNode.Attributes["index"] != null ? int.Parse(mNode.Attributes["index"].Value) : 0;

                    // insert in ascending order, for the case nested-ordered-includes are present (rare)
                    LinkedListNode<XMLIncludeInfo> curr = ordered.First;
                    if (curr == null)
                    {
                        ordered.AddFirst(info);
                    }
                    else
                    {
                        // The walk stops at the first entry whose index is not smaller, and the
                        // new entry goes before it. Equal indexes therefore end up in reverse
                        // document order. Example: includes A and B, both with index 0, are queued
                        // as B then A, while indexes 2 and 1 are queued as 1 then 2.
                        while (curr != null && curr.Value.index < info.index)
                        {
                            curr = curr.Next;
                        }

                        if (curr != null)
                        {
                            ordered.AddBefore(curr, info);
                        }
                        else
                        {
                            ordered.AddLast(info);
                        }
                    }
                }

                // in case of nested(-double-nested) includes, we will be required to sort again
                LinkedListNode<XMLIncludeInfo> currNode = ordered.First;
                if (currNode != null)
                {
                    do
                    {
                        // addToWaitingQueue loads the document at once, so an unreachable url
                        // throws out of parsing, and a url already seen is skipped.
                        addToWaitingQueue(currNode.Value.url);
                        currNode = currNode.Next;
                    }
                    while (currNode != null);
                }
            }
        }

        /// <summary>
        /// Turns each element whose type is SAPGUI into a service entry appended to services, and
        /// skips other types. Attributes not listed below are ignored.
        /// </summary>
        internal static void processServices(XmlNode node)
        {
            if (node.HasChildNodes)
            {
                foreach (XmlNode mNode in node.ChildNodes)
                {
                    if (mNode.NodeType != XmlNodeType.Element)
                        continue;

                    // The comparison is case-sensitive, so only the exact value "SAPGUI" is taken.
                    if (mNode.Attributes["type"].Value.Equals("SAPGUI"))
                    {
                        XMLSystemInfo item = new XMLSystemInfo();
                        foreach (XmlAttribute attr in mNode.Attributes)
                        {
                            if (attr.Name.Equals("name"))
                            {
                                item.Name = attr.Value;
                            }
                            else if (attr.Name.Equals("mode"))
                            {
                                item.Mode = attr.Value;
                            }
                            else if (attr.Name.Equals("server"))
                            {
                                item.Server = attr.Value;
                            }
                            else if (attr.Name.Equals("msid"))
                            {
                                item.MSId = attr.Value;
                            }
                            else if (attr.Name.Equals("routerid"))
                            {
                                item.RouterId = attr.Value;
                            }
                            else if (attr.Name.Equals("sapcpg"))
                            {
                                item.Codepage = attr.Value;
                            }
                            else if (attr.Name.Equals("sncname"))
                            {
                                item.SncName = attr.Value;
                            }
                            else if (attr.Name.Equals("sncop"))
                            {
                                item.SncChoice = attr.Value;
                            }
                            else if (attr.Name.Equals("sncnosso"))
                            {
                                item.SncNoSSO = attr.Value;
                            }
                            else if (attr.Name.Equals("uuid"))
                            {
                                item.UUID = attr.Value;
                            }
                            else if (attr.Name.Equals("systemid"))
                            {
                                item.SystemID = attr.Value;
                            }
                        }
                        services.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a message-server entry from every element child and stores it in messageServers
        /// by uuid. Name, host, port, routerid and uuid are the only attributes read.
        /// </summary>
        internal static void processMSs(XmlNode node)
        {
            if (node.HasChildNodes)
            {
                foreach (XmlNode mNode in node.ChildNodes)
                {
                    if (mNode.NodeType != XmlNodeType.Element)
                        continue;

                    XMLServerInfo item = new XMLServerInfo();
                    foreach(XmlAttribute attr in mNode.Attributes)
                    {
                        if (attr.Name.Equals("name"))
                        {
                            item.Name = attr.Value;
                        }
                        else if (attr.Name.Equals("host"))
                        {
                            item.Host= attr.Value;
                        }
                        else if (attr.Name.Equals("port"))
                        {
                            item.Port = attr.Value;
                        }
                        else if (attr.Name.Equals("routerid"))
                        {
                            item.RouterId = attr.Value;
                        }
                        else if (attr.Name.Equals("uuid"))
                        {
                            item.UUID = attr.Value;
                        }
                    }
                    // Assigning by key rather than calling Add lets a later file or element with
                    // the same uuid replace the earlier entry instead of throwing.
                    messageServers[item.UUID] = item;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for routers: it reads name, router and uuid, and stores the
        /// entry in routers by uuid.
        /// </summary>
        internal static void processRouters(XmlNode node)
        {
            if (node.HasChildNodes)
            {
                foreach (XmlNode mNode in node.ChildNodes)
                {
                    if (mNode.NodeType != XmlNodeType.Element)
                        continue;

                    XMLRouterInfo item = new XMLRouterInfo();
                    foreach (XmlAttribute attr in mNode.Attributes)
                    {
                        if (attr.Name.Equals("name"))
                        {
                            item.Name = attr.Value;
                        }
                        else if (attr.Name.Equals("router"))
                        {
                            item.Router = attr.Value;
                        }
                        else if (attr.Name.Equals("uuid"))
                        {
                            item.UUID = attr.Value;
                        }
                    }
                    // As with message servers, a repeated uuid overwrites the earlier router.
                    routers[item.UUID] = item;
                }
            }
        }

        /// <summary>
        /// Writes value into dest as a zero-terminated single-byte string of at most length - 1
        /// characters, cutting off longer values. Example: length 6 and "ABCDEFG" write "ABCDE" and
        /// a zero at offset 5. A null value writes nothing, so dest keeps its previous contents.
        /// dest must have room for length bytes.
        /// </summary>
        internal unsafe static void setStringValue(byte* dest, int length, String value)
        {
            if (value != null)
            {
                int i;
                int valueSize = value.Length;
                int maxSize = length - 1;
                int cutSize = ((valueSize <= maxSize) ? valueSize : maxSize);

                // Each UTF-16 character is cast to one byte directly; no text encoding is applied.
                for (i = 0; i < cutSize; ++i)
                {
                    *(sbyte*)(dest + i) = (sbyte)value[i];
                }
                *(sbyte*)(dest + i) = 0;
            }
        }
    }
}
