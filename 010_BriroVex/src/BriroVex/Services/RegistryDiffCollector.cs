/*
 * Compares the registry snapshots taken before and after an install and turns each added or
 * changed value into a RegistryImportItem. Keys are matched by exact key string through a
 * dictionary of the before snapshot. Only keys and values present after the install are walked, so
 * deleted keys and values produce no item. A key that existed before contributes its newly added
 * value names, plus any values whose type or content changed, and the changed ones carry
 * OriginalValue. A new key contributes every value, or one nameless String item when it has none.
 */
namespace BriroVex.Services
{
    using Microsoft.Win32;
    using BriroVex.Snapshots;
    using System.Collections.Generic;
    using System.Linq;
    using SelraTix.Package;
    using SelraTix.Msi.Builder;
    using SelraTix.Commons;
    using System;

    public class RegistryDiffCollector : ISnapshotDiffCollector<RegistryImportItem> {

        public List<RegistryImportItem> GetDiff(Snapshot beforeInstall, Snapshot afterInstall) {

            // Create items for the additions and updates to registry keys
            List<RegistryImportItem> registriesSelected = new List<RegistryImportItem>();
            // ToDictionary throws if two before-snapshots share a key. Lookups use the default
            // string comparer, so key matching is case-sensitive.
            var registriesBeforeInstall = beforeInstall.RegistrySnapshots.ToDictionary(registry => registry.Key, registry => registry);

            foreach (var afterRegistry in afterInstall.RegistrySnapshots) {

                // Get before snapshot
                RegistrySnapshot beforeRegistry;
                if (registriesBeforeInstall.TryGetValue(afterRegistry.Key, out beforeRegistry)) {

                    // Add/modify keys
                    foreach (var afterRegistryValue in afterRegistry.Values) {
                        // A value name not found in the before key's Values is reported as newly
                        // added, with no OriginalValue.
                        if (!beforeRegistry.Values.ContainsKey(afterRegistryValue.Key)) {

                            // Key added
                            RegistryImportItem addedItem = new RegistryImportItem {
                                Key = afterRegistry.Key,
                                Type = new RegistryType(afterRegistryValue.Value.Type),
                                Name = afterRegistryValue.Key,
                                Value = afterRegistryValue.Value.Value
                            };
                            registriesSelected.Add(addedItem);
                        } else {

                            // Find previous
                            RegistryValue beforeRegistryValue;
                            // This lookup always finds the value, because ContainsKey has just
                            // succeeded.
                            beforeRegistry.Values.TryGetValue(afterRegistryValue.Key, out beforeRegistryValue);

                            // Compare values
                            if (!AreRegistryValuesEqual(beforeRegistryValue, afterRegistryValue.Value)) {

                                // Registry modified, value changed
                                RegistryImportItem modifiedItem = new RegistryImportItem {
                                    Key = afterRegistry.Key,
                                    Type = new RegistryType(afterRegistryValue.Value.Type),
                                    Name = afterRegistryValue.Key,
                                    Value = afterRegistryValue.Value.Value,
                                    OriginalValue = beforeRegistryValue.Value
                                };
                                // For example, a DWord going from 1 to 2 gives an item with Value
                                // 2 and OriginalValue 1. A String that became an ExpandString
                                // counts as changed from the type difference alone.
                                registriesSelected.Add(modifiedItem);
                            }
                        }
                    }
                } else {

                    // Add all registries
                    if (afterRegistry.Values.IsNotEmpty()) {
                        // Every value of a key absent before the install becomes an item without
                        // OriginalValue, in the order the after snapshot enumerates them.
                        registriesSelected.AddRange(
                            afterRegistry.Values.Select(registryValue =>
                                new RegistryImportItem {
                                    Key = afterRegistry.Key,
                                    Type = new RegistryType(registryValue.Value.Type),
                                    Name = registryValue.Key,
                                    Value = registryValue.Value.Value
                                }
                            )
                        );
                    } else {

                        // We need to add the nodes so that the user can convert to a registry (regardless of whether it has values)
                        registriesSelected.Add(new RegistryImportItem {
                            Key = afterRegistry.Key,
                            Type = RegistryType.String
                        });
                    }
                }
            }

            return registriesSelected;
        }

        /// <summary>
        /// Two values are equal only when their kinds match and their content matches for that
        /// kind. String, DWord, QWord and ExpandString compare with object.Equals, which compares
        /// strings and boxed numbers by value.
        /// </summary>
        private bool AreRegistryValuesEqual(RegistryValue beforeValue, RegistryValue afterValue) {
            if (beforeValue.Type != afterValue.Type) return false;

            switch (beforeValue.Type) {
                case RegistryValueKind.String:
                case RegistryValueKind.DWord:
                case RegistryValueKind.QWord:
                case RegistryValueKind.ExpandString:
                    return object.Equals(beforeValue.Value, afterValue.Value);
                case RegistryValueKind.MultiString:
                    // Two values that IsEmpty reports empty after the as-cast count as equal.
                    // Otherwise both must be string arrays with the same elements in the same
                    // order, so the same strings in a different order count as a change.
                    return (beforeValue.Value as string[]).IsEmpty() && (afterValue.Value as string[]).IsEmpty()
                        || beforeValue.Value != null && afterValue.Value != null
                        && beforeValue.Value is string[] && afterValue.Value is string[]
                        && ((string[])beforeValue.Value).SequenceEqual((string[])afterValue.Value); // check array match order
                case RegistryValueKind.Binary:
                    // Binary values follow the same rule as multi-strings, byte by byte in order.
                    return (beforeValue.Value as byte[]).IsEmpty() && (afterValue.Value as byte[]).IsEmpty()
                        || beforeValue.Value != null && afterValue.Value != null
                        && beforeValue.Value is byte[] && afterValue.Value is byte[]
                        && ((byte[])beforeValue.Value).SequenceEqual((byte[])afterValue.Value);
            }

            // Any other kind, such as None or Unknown, counts as equal once the kinds match, so a
            // change confined to such a value yields no item.
            return true;
        }
    }
}
