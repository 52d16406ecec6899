/*
 * Reads and writes a PowerShell boolean hashtable entry: it parses "$true" or "$false" and writes
 * them back with the leading dollar sign.
 */
namespace GarvoMex.AppDeployToolkit.V4
{
    internal class AdtSessionBoolVariable : AdtSessionVariable<bool>
    {
        public AdtSessionBoolVariable(HashTable adtSession, string variableName, bool optional = false) : base(adtSession, variableName, optional) { }

        protected override bool ReadVariable(string fromFragment)
        {
            // Empty or unparsable text reads as false, as does an explicit "$false".
            if (string.IsNullOrEmpty(fromFragment)) return false;

            return bool.TryParse(fromFragment.TrimStart('$'), out bool value) && value;
        }

        protected override string WriteVariable(bool fromValue)
        {
            // bool.ToString gives "True" or "False", so lowering it yields "$true" or "$false".
            return "$" + fromValue.ToString().ToLower();
        }
    }
}
