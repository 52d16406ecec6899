/*
 * Passes a hashtable entry's raw text through unchanged both ways, keeping any quotes.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    internal class AdtSessionStringVariable : AdtSessionVariable<string>
    {
        public AdtSessionStringVariable(HashTable adtSession, string variableName, bool optional = false) : base(adtSession, variableName, optional) { }

        protected override string ReadVariable(string fromFragment) => fromFragment;

        protected override string WriteVariable(string fromValue) => fromValue;
    }
}
