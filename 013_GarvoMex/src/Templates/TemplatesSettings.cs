using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons.Config;

namespace GarvoMex.Templates;

public class TemplatesSettings: AppSettingsConfig
{
    public TemplatesSettings() :
        base(null, "mw_templates.config", @"%AppData%\SelraTix\mw_templates.config", new[] { typeof(List<Template>) })
    { }

    public List<Template> Templates
    {
        get
        {
            List<Template> templates = Get<List<Template>>(nameof(Templates));

            if (templates == null)
            {
                templates = new List<Template>();
                Set(nameof(Templates), templates);
            }

            bool defaultTemplateExists = templates.Any(template => template.Default);

            // Get() doesn't return null lists regardless of the value of the 2nd param.
            // Use Get<T>(key, true) to iterate over potential null lists.
            foreach (Template appTemplate in Get<List<Template>>(nameof(Templates), true))
            {
                Template userTemplate = templates
                    .Where(template => string.Equals(appTemplate.Name, template.Name))
                    .FirstOrDefault(template => string.Equals(appTemplate.Path, template.Path));

                if (userTemplate != null)
                {
                    // This is an update for the file template.
                    userTemplate.AppTemplate = true;
                }
                else
                {
                    // This is a new file template.
                    var newTemplate = new Template(appTemplate);

                    if (defaultTemplateExists)
                        newTemplate.Default = false;

                    templates.Add(newTemplate);
                }
            }

            return templates;
        }
        set => Set(nameof(Templates), value);
    }
}
