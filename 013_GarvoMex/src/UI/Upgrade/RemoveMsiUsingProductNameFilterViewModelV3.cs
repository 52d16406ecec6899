/*
 * Holds one upgrade filter's dialog state: a property, a match type keyed by enum name, and a
 * value, each validated as required. Changing the property drives the rest. Is64BitApplication
 * forces Value to $true and MatchType to Exact and locks the match-type box, while any other
 * property clears Value and unlocks it. Changing the match type swaps in help texts from two
 * lookup tables.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using GarvoMex.UI.Validation;
using static GarvoMex.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript;
using System.ComponentModel.DataAnnotations;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameFilterViewModelV3 : ObservableValidatorExt
{
    /// <summary>
    /// PowerShell literal stored as Value for 64-bit filters, and the key that maps to the label
    /// True below.
    /// </summary>
    private const string PsTrue = "$true";

    private const string ValueDescriptionPrepend = "Value that will be used to filter applications.";

    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterProperty> PropertiesList = [.. Enum.GetValues<RemoveMsiUsingProductNameFilterProperty>()];

    /// <summary>
    /// Keys are the enum member names, the same strings MatchType holds; values are the text shown
    /// for each.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> MatchTypeList = new Dictionary<string, string>
    {
        { RemoveMsiUsingProductNameFilterMatchType.Contains.ToString(), "Contains" },
        { RemoveMsiUsingProductNameFilterMatchType.Exact.ToString(), "Exact" },
        { RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString(), "RegEx" },
        { RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString(), "WildCard" },
    }.ToImmutableDictionary();

    private static readonly ImmutableDictionary<string, string> Is64BitApplicationValuesList = new Dictionary<string, string>
    {
        { PsTrue, "True" },
        { "$false", "False" },
    }.ToImmutableDictionary();

    private static readonly ImmutableDictionary<string, string> MatchTypeDescriptionsList = new Dictionary<string, string>
    {
        { RemoveMsiUsingProductNameFilterMatchType.Exact.ToString(), "Matches only if the value is identical." },
        { RemoveMsiUsingProductNameFilterMatchType.Contains.ToString(), "Matches if the value appears anywhere within the property." },
        { RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString(), "Matches if the value fits the regular expression pattern." },
        { RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString(), "Matches the string and allows the use of wildcard characters." },
    }.ToImmutableDictionary();

    /// <summary>
    /// Each entry is the shared prefix plus an example for its match type; e.g. the Contains key
    /// yields the prefix followed by Example: 'Java 8'.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> ValueDescriptionsList = new Dictionary<string, string>
    {
        { RemoveMsiUsingProductNameFilterMatchType.Exact.ToString(), $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'" },
        { RemoveMsiUsingProductNameFilterMatchType.Contains.ToString(), $"{ValueDescriptionPrepend} Example: 'Java 8'" },
        { RemoveMsiUsingProductNameFilterMatchType.RegEx.ToString(), $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'" },
        { RemoveMsiUsingProductNameFilterMatchType.WildCard.ToString(), $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'" },
    }.ToImmutableDictionary();

    /// <summary>
    /// A new filter starts on DisplayName with Contains, so both help texts come from the Contains
    /// entries; Value stays unset until the user types it.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV3()
    {
        _dialogTitle = "Add filter";
        _property = RemoveMsiUsingProductNameFilterProperty.DisplayName;
        _matchType = RemoveMsiUsingProductNameFilterMatchType.Contains.ToString();
        _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
        _valueDescription = ValueDescriptionsList[_matchType];
    }

    /// <summary>
    /// Writes backing fields rather than generated properties, so OnPropertyChanged never runs and
    /// the copied Value survives instead of being reset.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV3(RemoveMsiUsingProductNameFilterViewModelV3 self)
    {
        _dialogTitle = "Edit filter";
        _property = self.Property;
        _matchType = self.MatchType;
        _value = self.Value;

        // Since the property handler is bypassed, the locked match-type box for a 64-bit filter is
        // restored here by comparing enum names.
        if (nameof(RemoveMsiUsingProductNameFilterProperty.Is64BitApplication).Equals(_property.SafeToString()))
        {
            IsMatchTypeComboBoxEnabled = false;
        }

        // An empty string is no dictionary key, so descriptions are only looked up for a set match
        // type.
        if (_matchType.IsNotEmpty())
        {
            _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
            _valueDescription = ValueDescriptionsList[_matchType];
        }
    }

    public static ImmutableList<RemoveMsiUsingProductNameFilterProperty> Properties => PropertiesList;

    public static ImmutableDictionary<string, string> MatchTypes => MatchTypeList;

    public static ImmutableDictionary<string, string> Is64BitApplicationValues => Is64BitApplicationValuesList;

    public bool Is64BitApplication => Property == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication;

    public string? ValueDisplay
    {
        get
        {
            // For 64-bit filters the stored literal shows as its label, e.g. $true becomes True;
            // an unknown value shows as null.
            if (Is64BitApplication && Value is not null)
            {
                return Is64BitApplicationValues.TryGetValue(Value, out string? displayName) ? displayName : null;
            }

            return Value;
        }
    }

    public RemoveMsiUsingProductNameFilterViewModelV3 Clone() => new(this);

    /// <summary>
    /// Generates SaveCommand, which only runs Validate.
    /// </summary>
    [RelayCommand]
    private void Save() => Validate();

    /// <summary>
    /// Validation for the <see cref="Property"/> property.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Is64BitApplication))]
    [Required(ErrorMessage = "Property is required.")]
    [NotifyDataErrorInfo]
    private RemoveMsiUsingProductNameFilterProperty? _property;

    partial void OnPropertyChanged(RemoveMsiUsingProductNameFilterProperty? value)
    {
        // Each generated setter validates, so errors are cleared after Value is set. Setting
        // MatchType to Exact also refreshes both help texts through OnMatchTypeChanged.
        if (Is64BitApplication)
        {
            Value = PsTrue;
            MatchType = RemoveMsiUsingProductNameFilterMatchType.Exact.ToString();
            IsMatchTypeComboBoxEnabled = false;
            ClearErrors(nameof(Value));
        }
        else if (!Is64BitApplication)
        {
            // Any switch to an ordinary property empties Value, even between two ordinary
            // properties, so an earlier $true never lingers.
            Value = null;
            IsMatchTypeComboBoxEnabled = true;
            ClearErrors(nameof(Value));
        }
    }

    /// <summary>
    /// Validation for the <see cref="MatchType"/> property.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Match type is required.")]
    [NotifyDataErrorInfo]
    private string _matchType;

    /// <summary>
    /// value must be one of the four match-type names, or the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    partial void OnMatchTypeChanged(string value)
    {
        if (value.IsNotEmpty())
        {
            MatchTypeDescription = MatchTypeDescriptionsList[value];
            ValueDescription = ValueDescriptionsList[value];
        }
    }

    /// <summary>
    /// Validation for the <see cref="Value"/> property.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ValueDisplay))]
    [Required(ErrorMessage = "Value is required.")]
    [NotifyDataErrorInfo]
    private string _value;

    /// <summary>
    /// Only the 64-bit property turns this off, and choosing any other property turns it back on.
    /// </summary>
    [ObservableProperty]
    private bool _isMatchTypeComboBoxEnabled = true;

    [ObservableProperty]
    private string _matchTypeDescription;

    [ObservableProperty]
    private string _valueDescription;

    [ObservableProperty]
    private string _dialogTitle;
}
