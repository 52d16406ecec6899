namespace GarvoMex.Templates;

public class Template
{
    public Template() { }

    public Template(Template other)
    {
        Name        = other.Name;
        Path        = other.Path;
        Default     = other.Default;
        AppTemplate = other.AppTemplate;
    }

    public string Name { get; set; }

    public string Path { get; set; }

    public bool Default { get; set; }

    public bool AppTemplate { get; set; }

}
