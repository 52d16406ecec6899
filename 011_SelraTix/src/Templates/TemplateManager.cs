using SelraTix.Commons;
using SelraTix.Commons.Config;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Templates
{
    /// <summary>
    /// The templates: the *.xml files (<see cref="Template"/>) in the user's template folder, then those in
    /// the folder for all users (so a user's template comes first when both have one of the same name).
    /// The folders come from the settings (BriroVex's MrpAppSettingsConfig AppTemplatePath and
    /// UserTemplatePath): register the manager with DependencyManager.Register.
    /// </summary>
    public class TemplateManager
    {
        private readonly string[] _templateDirs;

        /// <param name="appTemplatePath">The folder of the templates for all users.</param>
        /// <param name="userTemplatePath">The user's folder; %VARIABLES% are expanded.</param>
        public TemplateManager(string appTemplatePath, string userTemplatePath)
        {
            _templateDirs = new[] { userTemplatePath, appTemplatePath }.Where(dir => dir.IsNotEmpty()).Select(dir => dir.ExpandEnvVars()).ToArray();
        }

        /// <summary>The templates in the folders now (read at each call).</summary>
        public IEnumerable<Template> Templates
        {
            get
            {
                var serializer = new OnDiskXmlSerializer<Template>();
                return _templateDirs
                    .Where(Directory.Exists)
                    .SelectMany(dir => Directory.GetFiles(dir, "*.xml").OrderBy(file => file))
                    .Select(serializer.Load)
                    .ToList();
            }
        }
    }
}
