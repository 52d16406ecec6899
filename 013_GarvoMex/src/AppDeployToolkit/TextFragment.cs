/*
 * Leaf fragment holding one piece of script text, plus the FindTextLine result that pairs a line
 * with its parent.
 */
namespace GarvoMex.AppDeployToolkit;

public class TextFragment : ITextFragment
{
    public TextFragment(string line)
    {
        Text = line;
    }

    public string Text { get; set; }

    public override string ToString()
    {
        return Text;
    }

    /// <summary>
    /// One shared instance, inserted wherever a line break is added.
    /// </summary>
    public static readonly TextFragment NewLine = new TextFragment(Environment.NewLine);
}

public class TextLineSearchMatch
{
    public CompositeTextFragment CompositeOwner { get; set; }
    public TextFragment TextLine { get; set; }
}
