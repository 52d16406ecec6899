/*
 * Turns PowerShell script text into an editable tree of fragments. The PowerShell parser supplies
 * tokens, and each token becomes a fragment that carries the whitespace before it on its line. A
 * stack tracks the open composite: a block, function, hashtable, array, command or region. A token
 * can close an open command before it is placed. After placing, a closing brace, parenthesis or
 * #endregion comment pops the composite it ends. Plain tokens that follow each other on one line
 * merge into a single text fragment.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit;

using System.Management.Automation.Language;

internal class Ps1FileFragmentBuilder : ITextFragmentBuilder<RootFragment>
{
    public RootFragment Build(string text)
    {
        RootFragment rootFragment = new RootFragment();
        // The top of the stack receives the next fragment. The close rules pop only commands,
        // blocks, functions, hashtables, arrays and regions, so the root is never popped and Peek
        // always has something to return.
        Stack<CompositeTextFragment> parentFragments = new Stack<CompositeTextFragment>();
        parentFragments.Push(rootFragment);

        Parser.ParseInput(text, out Token[] tokens, out ParseError[] _);

        Token prevToken = null;

        foreach (Token token in tokens)
        {
            if (token.Kind == TokenKind.EndOfInput)
                break;

            CompositeTextFragment currentComposite = parentFragments.Peek();
            // A token that ends an open command goes into the command's parent, not into the
            // command. Such a token is a line break, pipe, semicolon, closing brace or balancing
            // parenthesis.
            if (CanCloseBeforeFragmentCreated(currentComposite, token))
            {
                parentFragments.Pop();
                currentComposite = parentFragments.Peek();
            }
            var lastFragment = currentComposite.Children.LastOrDefault();

            var offsetCharacters = CalculateOffsetCharacters(token, prevToken);
            var fragment = CreateNextFragment(token, currentComposite, offsetCharacters);
            // Merging happens only for plain text that follows plain text on the same line. Line
            // breaks, continuations, here-strings and comments stay separate, and the first token
            // never merges.
            if (fragment is TextFragment
                and not HereStringFragment and not CommentFragment
                && lastFragment is TextFragment
                && token.Kind is not (TokenKind.NewLine or TokenKind.LineContinuation)
                && prevToken != null
                && prevToken.Kind is not (TokenKind.NewLine or TokenKind.LineContinuation))
            {
                //Consolidate fragment if it is a text fragment and the text token in sequence
                lastFragment.Text += fragment.Text;
            }
            else
            {
                currentComposite.Children.Add(fragment);
            }

            // A new composite becomes the parent of the following tokens. Its own opening token
            // cannot close it, because this branch skips the close check.
            if (fragment is CompositeTextFragment composite)
            {
                parentFragments.Push(composite);
            }
            else if (CanCloseAfterFragmentCreated(currentComposite, token))
            {
                // Example: for '{ Write-Host hi }', the '}' first closes the command. It is then
                // placed in the block, and this pop closes the block.
                parentFragments.Pop();
                currentComposite = parentFragments.Peek();
            }

            prevToken = token;
        }

        return rootFragment;
    }

    private static ITextFragment CreateNextFragment(Token token, CompositeTextFragment parentFragment, string offsetCharacters)
    {
        string rawText = offsetCharacters + token.Text;
        ITextFragment fragment;
        if (token.Kind == TokenKind.Comment)
        {
            // A comment starting with #region opens a region at the parent's depth. Its marker
            // comment is added below as the region's first child, which RegionName reads.
            if (token.Extent.Text.StartsWith(RegionFragment.RegionMarker))
            {
                fragment = new RegionFragment(parentFragment.Depth);
            }
            else
            {
                fragment = new CommentFragment(rawText);
            }
        }
        else if (token.Kind is TokenKind.HereStringLiteral or TokenKind.HereStringExpandable)
        {
            fragment = new HereStringFragment(rawText);
        }
        else if (token.Kind == TokenKind.Generic && token.TokenFlags.HasFlag(TokenFlags.CommandName))
        {
            fragment = new CommandFragment(parentFragment.Depth);
        }
        else if (token.Kind == TokenKind.Function)
        {
            fragment = new FunctionFragment(parentFragment.Depth + 1);
        }
        else if (token.Kind == TokenKind.LCurly && (parentFragment is not FunctionFragment fn || fn.Text.Contains('{')))
        {
            // A '{' right after a function header, while the function's text has no '{' yet, stays
            // part of the FunctionFragment. The function's own braces therefore delimit its body,
            // and any later '{' opens a nested CodeBlock.
            fragment = new CodeBlock(parentFragment.Depth + 1);
        }
        else if (token.Kind == TokenKind.AtCurly)
        {
            fragment = new HashTable(parentFragment.Depth + 1);
        }
        else if (token.Kind == TokenKind.AtParen)
        {
            fragment = new ArrayFragment(parentFragment.Depth + 1);
        }
        else
        {
            fragment = new TextFragment(rawText);
        }

        if (fragment is RegionFragment region)
        {
            region.Children.Add(new CommentFragment(rawText));
        }
        else if (fragment is CompositeTextFragment composite)
        {
            composite.Children.Add(new TextFragment(rawText));
        }

        return fragment;
    }

    private static string CalculateOffsetCharacters(Token currentToken, Token previousToken)
    {
        var currentLine = currentToken.Extent.StartScriptPosition.Line;
        if (currentLine.IsEmpty())
            return String.Empty;

        if (previousToken == null)
        {
            var prefixLength = currentToken.Extent.StartColumnNumber - 1;
            if (currentLine.Length >= prefixLength)
            {
                return currentLine[..prefixLength];
            }
        }
        else
        {
            // Columns are 1-based and the end column is exclusive. Example: on '    $a = 1', '$a'
            // ends at column 7 and '=' starts at column 8, so the slice is one character at index
            // 6, a single space.
            var offsetLength = currentToken.Extent.StartColumnNumber - previousToken.Extent.EndColumnNumber;
            var offsetStart = previousToken.Extent.EndColumnNumber - 1;
            if (offsetLength > 0 && currentLine.Length > offsetStart && currentLine.Length >= offsetStart + offsetLength)
            {
                return currentLine.Substring(offsetStart, offsetLength);
            }
        }

        return String.Empty;
    }

    private static bool CanCloseBeforeFragmentCreated(CompositeTextFragment currentComposite, Token currentToken)
    {
        // For ')', a command closes only when its text has no more '(' than ')'. A parenthesis the
        // command opened itself therefore stays inside it.
        return currentComposite is CommandFragment
               && (currentToken.Kind == TokenKind.NewLine //Command ended
                   || currentToken.Kind == TokenKind.Pipe //Pipe separator
                   || currentToken.Kind == TokenKind.Semi //Command ended
                   || currentToken.Kind == TokenKind.RCurly //Enclosing block ended
                   || currentToken.Kind == TokenKind.RParen && currentComposite.Text.Count(c => c == '(') <= currentComposite.Text.Count(c => c == ')') //Enclosing parenthesis ended
                );
    }

    private static bool CanCloseAfterFragmentCreated(CompositeTextFragment currentComposite, Token currentToken)
    {
        if (currentComposite is CodeBlock or FunctionFragment or HashTable)
        {
            return currentToken.Kind == TokenKind.RCurly;
        }

        if (currentComposite is ArrayFragment)
        {
            return currentToken.Kind == TokenKind.RParen;
        }

        return currentComposite is RegionFragment
               && currentToken.Kind == TokenKind.Comment
               && currentToken.Text.TrimStart().StartsWith(RegionFragment.EndRegionMarker);
    }
}
