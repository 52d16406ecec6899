namespace GarvoMex.AppDeployToolkit;

/// <summary>
/// A fragment made of child fragments; its text is the text of its children in order.
/// Depth is the nesting level that new lines inside it are indented to.
/// </summary>
public abstract class CompositeTextFragment : ITextFragment
{
    protected CompositeTextFragment(int depth)
    {
        Depth = depth;
    }

    public int Depth { get; }

    public List<ITextFragment> Children { get; } = new List<ITextFragment>();

    /// <summary>
    /// Setting the text replaces the children with one text fragment holding it.
    /// </summary>
    public string Text
    {
        get => string.Concat(Children.Select(child => child.Text));
        set
        {
            Children.Clear();
            Children.Add(new TextFragment(value));
        }
    }

    public override string ToString()
    {
        return Text;
    }
}

/// <summary>
/// A command call: the command name and its arguments up to the end of the line, a pipe, a semicolon, a closing brace or the parenthesis that encloses it.
/// </summary>
public class CommandFragment : CompositeTextFragment
{
    public CommandFragment(int depth) : base(depth)
    {
    }

    public CommandFragment(string text, int depth) : base(depth)
    {
        Children.Add(new TextFragment(text));
    }
}

/// <summary>
/// A function definition up to its closing brace.
/// </summary>
public class FunctionFragment : CompositeTextFragment
{
    public FunctionFragment(int depth) : base(depth)
    {
    }
}

/// <summary>
/// A script block in braces.
/// </summary>
public class CodeBlock : CompositeTextFragment
{
    public CodeBlock(int depth) : base(depth)
    {
    }
}

/// <summary>
/// A hashtable literal, @{ ... }.
/// </summary>
public class HashTable : CompositeTextFragment
{
    public HashTable(int depth) : base(depth)
    {
    }
}

/// <summary>
/// An array subexpression, @( ... ).
/// </summary>
public class ArrayFragment : CompositeTextFragment
{
    public ArrayFragment(int depth) : base(depth)
    {
    }
}

/// <summary>
/// A comment, with the whitespace before it on its line.
/// </summary>
public class CommentFragment : TextFragment
{
    public CommentFragment(string line) : base(line)
    {
    }
}

/// <summary>
/// A here-string, kept whole.
/// </summary>
public class HereStringFragment : TextFragment
{
    public HereStringFragment(string line) : base(line)
    {
    }
}
