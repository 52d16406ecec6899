/*
 * Root of the builder's fragment tree, always at depth 0.
 */
namespace GarvoMex.AppDeployToolkit;

public class RootFragment : CompositeTextFragment
{
    public RootFragment() : base(0)
    {
    }
}
