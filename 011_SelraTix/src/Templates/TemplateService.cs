/*
 * Applies each row of a Template to the open installer database. A row's columns form both a
 * SELECT view and a record of its values. That record then either assigns the row (updating or
 * adding it) or supplies the parameters of a DELETE.
 */
using Microsoft.Deployment.WindowsInstaller;
using SelraTix.Commons;
using SelraTix.Database;
using System.Globalization;
using System.Linq;
using InstallerDatabase = Microsoft.Deployment.WindowsInstaller.Database;

namespace SelraTix.Templates
{
    /// <summary>
    /// Applies templates to the database open in <see cref="MsiDatabaseManager"/> (and so to the transform
    /// made or opened on it), with parameterised SQL.
    /// </summary>
    public class TemplateService
    {
        public void ApplyTemplate(Template template)
        {
            InstallerDatabase database = MsiDatabaseManager.GetDatabase().Database;
            foreach (TemplateRow row in template.Rows)
            {
                // Column and table names from the template go into the SQL text inside backticks;
                // only the values are passed as parameters.
                string columns = string.Join(", ", row.Columns.Select(column => "`" + column.Name + "`"));
                using (View view = database.OpenView("SELECT " + columns + " FROM `" + row.Table + "`"))
                using (Record record = new Record(row.Columns.Count))
                {
                    for (int i = 0; i < row.Columns.Count; i++)
                    {
                        string value = row.Columns[i].Value;
                        // Record fields count from 1 while view.Columns counts from 0, hence i +
                        // 1. A text column keeps the string, and any other column parses it as an
                        // invariant integer, so "1" becomes 1. An empty value sets null.
                        record[i + 1] = value.IsEmpty() ? null
                            : view.Columns[i].Type == typeof(string) ? (object)value : int.Parse(value, CultureInfo.InvariantCulture);
                    }

                    if (row.Delete)
                    {
                        database.Execute("DELETE FROM `" + row.Table + "` WHERE " + string.Join(" AND ", row.Columns.Select(column => "`" + column.Name + "` = ?")), record);
                    }
                    else
                    {
                        view.Execute();
                        // Assign needs the view executed first. It updates the row whose primary
                        // key matches and inserts one otherwise, so all key columns must be in the
                        // template row.
                        view.Modify(ViewModifyMode.Assign, record);
                    }
                }
            }
        }
    }
}
