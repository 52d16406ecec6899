using SelraTix.Commons.Config;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    /// <summary>
    /// A named set of MSI table changes, kept as one XML file in a template folder:
    /// <code>
    /// &lt;Template Name="Company"&gt;
    ///   &lt;Row Table="Property"&gt;
    ///     &lt;Column Name="Property" Value="ARPNOREPAIR" /&gt;
    ///     &lt;Column Name="Value" Value="1" /&gt;
    ///   &lt;/Row&gt;
    ///   &lt;Row Table="Property" Delete="true"&gt;
    ///     &lt;Column Name="Property" Value="ARPHELPLINK" /&gt;
    ///   &lt;/Row&gt;
    /// &lt;/Template&gt;
    /// </code>
    /// A row sets the given columns of the row with its key columns (all of the table's primary keys),
    /// adding the row when it is missing; a Delete row deletes the rows that hold all its column values.
    /// </summary>
    [XmlRoot("Template")]
    public class Template : IConfigRoot
    {
        [XmlAttribute("Name")]
        public string TemplateName { get; set; }

        [XmlElement("Row")]
        public List<TemplateRow> Rows { get; set; } = new List<TemplateRow>();
    }

    public class TemplateRow
    {
        [XmlAttribute("Table")]
        public string Table { get; set; }

        [XmlAttribute("Delete")]
        public bool Delete { get; set; }

        [XmlElement("Column")]
        public List<TemplateColumn> Columns { get; set; } = new List<TemplateColumn>();
    }

    public class TemplateColumn
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>The value as text (a number for an integer column); empty is null.</summary>
        [XmlAttribute("Value")]
        public string Value { get; set; }
    }
}
