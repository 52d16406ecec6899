/*
 * Describes a template by name, path and default and app-template flags; the copy constructor
 * copies all four values.
 */
namespace GarvoMex.Templates;

public class Template
{
    public Template() { }

    public Template(Template self)
    {
        Name        = self.Name;
        Path        = self.Path;
        Default     = self.Default;
        AppTemplate = self.AppTemplate;
    }

    public string Name { get; set; }

    public string Path { get; set; }

    public bool Default { get; set; }

    public bool AppTemplate { get; set; }

}
