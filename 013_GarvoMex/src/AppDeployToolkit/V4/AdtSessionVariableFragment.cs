/*
 * Groups the fragments that make up one hashtable assignment.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    internal class AdtSessionVariableFragment : CompositeTextFragment
    {
        public AdtSessionVariableFragment(int depth) : base(depth)
        {
        }
    }
}
