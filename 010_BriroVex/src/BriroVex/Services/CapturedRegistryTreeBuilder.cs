/*
 * Builds a tree of registry key nodes, with the captured values attached, from a flat list of
 * captured registry values, and marks keys and values excluded according to a
 * RegistryExclusionConfig. Build either starts a new tree with one root per hive from
 * MsiRegRootToRegRoot, or adds to a tree from an earlier call without creating those roots again.
 * Each key path is split into parts, and any nodes missing along it are created and recorded in
 * NodeMap. The value is then added or updated through ItemMap. Exclusions are evaluated as each
 * node or value appears, and children are sorted last. IncludedRegistries later reads back the
 * values that are not excluded.
 */
namespace BriroVex.Services {

    using SelraTix.Package;
    using BriroVex.Exclusions;
    using BriroVex.Models;
    using SelraTix.Commons;
    using static SelraTix.Database.MsiDatabaseConstants;
    using System.Linq;
    using System.Text.RegularExpressions;
    using SelraTix.Msi.Builder;
    using System.Collections.Generic;

    public class CapturedRegistryTree {

        public List<CapturedRegistry> Roots { get; } = new List<CapturedRegistry>();

        /// <summary>
        /// The list is built on each read by walking every root's subtree and gathering the import
        /// item of each value not marked excluded. Every read therefore returns a new list that
        /// reflects the current flags.
        /// </summary>
        public List<RegistryImportItem> IncludedRegistries {
            get {
                List<RegistryImportItem> result = new List<RegistryImportItem>();
                Roots.ForEach(root => root.WalkTreeDownWithAction(node => {
                    result.AddRange(node.Items.Where(item => !item.IsExcluded).Select(item => item.Item));
                }));
                return result;
            }
        }

        /// <summary>
        /// Both maps ignore case. NodeMap is keyed by full key path and ItemMap by key plus value
        /// name, so keys that differ only in letter case share one node or value.
        /// </summary>
        internal IDictionary<string, CapturedRegistry> NodeMap { get; } = new Dictionary<string, CapturedRegistry>(System.StringComparer.OrdinalIgnoreCase);
        internal IDictionary<string, CapturedRegistryValue> ItemMap { get; } = new Dictionary<string, CapturedRegistryValue>(System.StringComparer.OrdinalIgnoreCase);
    }

    public class CapturedRegistryTreeBuilder {

        public CapturedRegistryTree Build(IEnumerable<RegistryImportItem> capturedRegistries, RegistryExclusionConfig exclusions) {
            var tree = new CapturedRegistryTree();
            InitDefaultRoots(tree, exclusions);
            BuildTree(capturedRegistries, exclusions, tree);
            Sort(tree);
            return tree;
        }

        /// <summary>
        /// Adds to a tree returned by an earlier call. The default roots are not created again, and
        /// a hive not already in NodeMap becomes an extra root.
        /// </summary>
        public CapturedRegistryTree Build(IEnumerable<RegistryImportItem> capturedRegistries, RegistryExclusionConfig exclusions, CapturedRegistryTree existingTree) {
            BuildTree(capturedRegistries, exclusions, existingTree);
            Sort(existingTree);
            return existingTree;
        }

        private void BuildTree(IEnumerable<RegistryImportItem> capturedRegistries, RegistryExclusionConfig exclusions, CapturedRegistryTree tree) {
            foreach (var registry in capturedRegistries) {

                // Check if this is an item for an existing registry
                if (tree.NodeMap.TryGetValue(registry.Key, out CapturedRegistry existingRegistry)) {

                    // Process new registry item
                    AddOrUpdateItem(existingRegistry, registry, tree, exclusions);

                } else {

                    // We need to add the entire path. 
                    var registryParts = Regex.Matches(registry.Key, @"[^\\]*(\[\\\[\].*\[\\]\])|[^\\]+").Cast<Match>().ToList();

                    // Root
                    CapturedRegistry rootNode;
                    // The regex splits the key at backslashes, and its first alternative keeps a
                    // part whole when it carries bracketed runs containing backslashes. The first
                    // part is the hive: HKEY_CURRENT_USER\Software\Foo gives the parts
                    // HKEY_CURRENT_USER, Software and Foo. A hive not yet in NodeMap becomes a new
                    // root.
                    string keyPath = registryParts[0].Value;
                    if (!tree.NodeMap.TryGetValue(keyPath, out rootNode)) {
                        rootNode = new CapturedRegistry(keyPath, keyPath);
                        rootNode.IsRoot = true;

                        // Evaluate exclusions rules
                        EvaluateNodeExclusionRules(rootNode, exclusions);

                        tree.NodeMap[keyPath] = rootNode;
                        tree.Roots.Add(rootNode);
                    }

                    // Initialize the parent node
                    CapturedRegistry parentNode = rootNode;

                    foreach (var part in registryParts.Skip(1)) {
                        // keyPath grows one part at a time, joined with single backslashes, so the
                        // example above yields nodes keyed HKEY_CURRENT_USER\Software and then
                        // HKEY_CURRENT_USER\Software\Foo. Each new node takes that full path as
                        // its key and the part alone as its name.
                        keyPath += $@"\{part.Value}";

                        CapturedRegistry node;
                        if (!tree.NodeMap.TryGetValue(keyPath, out node)) {
                            node = new CapturedRegistry(keyPath, part.Value);
                            // The node is attached before its exclusion check because that check
                            // reads Parent to inherit an excluded parent.
                            parentNode.AddChildNode(node);

                            // Evaluate exclusions rules
                            EvaluateNodeExclusionRules(node, exclusions);

                            tree.NodeMap[keyPath] = node;
                        }

                        // prepare for next iteration
                        parentNode = node;
                    }

                    // Add the registry item
                    AddOrUpdateItem(parentNode, registry, tree, exclusions);

                }
            }
        }

        private void AddOrUpdateItem(CapturedRegistry parentNode, RegistryImportItem itemToImport, CapturedRegistryTree tree, RegistryExclusionConfig exclusions) {
            // A value is identified by its key and name joined with a null character. A repeat of
            // the same pair, in any letter case, updates the existing value in place instead of
            // adding a second one. In both cases the exclusion flags are evaluated again
            // afterwards.
            string key = CreateItemKey(itemToImport);

            CapturedRegistryValue capturedRegistryValue;
            if (tree.ItemMap.TryGetValue(key, out capturedRegistryValue)) {

                // Update the existing item
                capturedRegistryValue.UpdateItem(itemToImport);

            } else {

                // Add new item
                capturedRegistryValue = new CapturedRegistryValue(parentNode, itemToImport);
                parentNode.AddItem(capturedRegistryValue);
                tree.ItemMap[key] = capturedRegistryValue;
            }

            // Evaluate exclusions rules
            EvaluateItemExclusionRules(capturedRegistryValue, exclusions);
        }

        /// <summary>
        /// Sorting runs after all items are added, so each call leaves every node's children
        /// ordered.
        /// </summary>
        private void Sort(CapturedRegistryTree tree) {
            // Sort the children of all nodes.
            tree.Roots.ForEach(rootNode => rootNode.WalkTreeDownWithAction(node => node.Sort()));
        }

        private void InitDefaultRoots(CapturedRegistryTree tree, RegistryExclusionConfig exclusions) {
            // Creates one root per hive name among MsiRegRootToRegRoot's values, checks each
            // against the rules, and registers it in NodeMap so captured keys under that hive
            // attach to it.
            foreach (string rootNodePath in MsiRegRootToRegRoot.Values) {
                var rootNode = new CapturedRegistry(rootNodePath, rootNodePath);
                rootNode.IsRoot = true;

                // Evaluate exclusions rules
                EvaluateNodeExclusionRules(rootNode, exclusions);

                tree.NodeMap[rootNodePath] = rootNode;
                tree.Roots.Add(rootNode);
            }
        }

        private string CreateItemKey(RegistryImportItem value) {
            return value.Key + "\0" + value.Name;
        }

        private void EvaluateNodeExclusionRules(CapturedRegistry capturedRegistry, RegistryExclusionConfig exclusions) {

            // Without a config nothing is excluded. With one, a node is excluded when its parent
            // already is or a rule matches its own key, so nodes created later under an excluded
            // key are excluded too.
            if (exclusions != null) {

                // We or our parents are excluded
                capturedRegistry.IsExcluded = (capturedRegistry.Parent?.IsExcluded ?? false) || exclusions.IsExcluded(capturedRegistry.Key, null, false);

            } else {

                // Without exclusion rules everything is imported
                capturedRegistry.IsExcluded = false;
            }

            // Evaluate up the tree
            capturedRegistry.Parent?.EvaluateExclusionsUpTheTree();
        }

        private void EvaluateItemExclusionRules(CapturedRegistryValue capturedRegistryValue, RegistryExclusionConfig exclusions) {

            if (exclusions != null) {

                // Evaluate exclusion rules. The rules of the key and of the keys above it match its values too; the
                // key's own flag also follows the content met so far (in no set order), so it is not inherited.
                var keyExcluded = false;
                // keyExcluded is OR-ed over each node the walk visits from the parent key upward.
                // A rule on HKEY_CURRENT_USER\Software therefore excludes a value stored under
                // HKEY_CURRENT_USER\Software\Foo, even when Foo's own flag is false.
                capturedRegistryValue.Parent.WalkTreeUpWithAction(node => keyExcluded |= exclusions.IsExcluded(node.Key, null, false));
                capturedRegistryValue.IsExcluded = keyExcluded || exclusions.IsExcluded(capturedRegistryValue.Item.Key, capturedRegistryValue.Item.Name, true);

            } else {

                capturedRegistryValue.IsExcluded = false;
            }

            // Ends by calling EvaluateExclusionsUpTheTree on the parent key so the value's new
            // flag is taken into account from there upward.
            capturedRegistryValue.Parent.EvaluateExclusionsUpTheTree();

        }

    }
}
