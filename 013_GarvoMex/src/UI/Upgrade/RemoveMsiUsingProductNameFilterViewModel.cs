/*
 * View model for a dialog that adds or edits one product filter, made of a property, a match type
 * and a value, with validation from the CommunityToolkit MVVM source generators. Choosing the
 * Is64BitApplication property locks the filter to an exact match on a PowerShell boolean literal.
 * Choosing any other property clears the value and reopens the match type choice. Each match type
 * change swaps in matching help texts from two lookup tables. Clone builds a copy through the copy
 * constructor, and Save only runs validation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoMex.AppDeployToolkit.RemoveMsiUsingProductNameFilterScript;
using GarvoMex.UI.Validation;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace GarvoMex.UI.Upgrade;

/// <summary>
/// The ViewModel for the dialog that adds or edits a product filter.
/// </summary>
internal partial class RemoveMsiUsingProductNameFilterViewModel : ObservableValidatorExt
{
    private const string PsTrue = "$true";
    /// <summary>
    /// Every enum member, in the order Enum.GetValues returns them, exposed statically so the
    /// dialog's lists can bind to them.
    /// </summary>
    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterProperty> PropertiesList = Enum.GetValues<RemoveMsiUsingProductNameFilterProperty>().ToImmutableList();
    public static ImmutableList<RemoveMsiUsingProductNameFilterProperty> Properties => PropertiesList;

    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterMatchType> MatchTypeList = Enum.GetValues<RemoveMsiUsingProductNameFilterMatchType>().ToImmutableList();
    public static ImmutableList<RemoveMsiUsingProductNameFilterMatchType> MatchTypes => MatchTypeList;

    /// <summary>
    /// Keys are the PowerShell literals stored in Value, and values are the .NET boolean strings
    /// shown to the user, so "$true" is displayed as "True".
    /// </summary>
    private static readonly ImmutableDictionary<string, string> Is64BitApplicationValuesList = new Dictionary<string, string>
    {
        [PsTrue] = bool.TrueString,
        ["$false"] = bool.FalseString,
    }.ToImmutableDictionary();

    public static ImmutableDictionary<string, string> Is64BitApplicationValues => Is64BitApplicationValuesList;

    private static readonly ImmutableDictionary<RemoveMsiUsingProductNameFilterMatchType, string> MatchTypeDescriptionsList = new Dictionary<RemoveMsiUsingProductNameFilterMatchType, string>
    {
        [RemoveMsiUsingProductNameFilterMatchType.Exact] = "Matches only if the value is identical.",
        [RemoveMsiUsingProductNameFilterMatchType.Contains] = "Matches if the value appears anywhere within the property.",
        [RemoveMsiUsingProductNameFilterMatchType.RegEx] = "Matches if the value fits the regular expression pattern.",
        [RemoveMsiUsingProductNameFilterMatchType.WildCard] = "Matches the string and allows the use of wildcard characters.",
    }.ToImmutableDictionary();

    /// <summary>
    /// These interpolations use ValueDescriptionPrepend, which is declared below. That works
    /// because a const is resolved at compile time, not in static initializer order.
    /// </summary>
    private static readonly ImmutableDictionary<RemoveMsiUsingProductNameFilterMatchType, string> ValueDescriptionsList = new Dictionary<RemoveMsiUsingProductNameFilterMatchType, string>
    {
        [RemoveMsiUsingProductNameFilterMatchType.Exact] = $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'",
        [RemoveMsiUsingProductNameFilterMatchType.Contains] = $"{ValueDescriptionPrepend} Example: 'Java 8'",
        [RemoveMsiUsingProductNameFilterMatchType.RegEx] = $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'",
        [RemoveMsiUsingProductNameFilterMatchType.WildCard] = $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'",
    }.ToImmutableDictionary();
    private const string ValueDescriptionPrepend = "Value that will be used to filter applications.";

    public RemoveMsiUsingProductNameFilterViewModel() : base()
    {
        // A new filter starts on DisplayName with Contains. The fields are set directly, so
        // OnPropertyChanged does not run and Value stays null.
        _dialogTitle = "Add filter";
        _property = RemoveMsiUsingProductNameFilterProperty.DisplayName;
        _matchType = RemoveMsiUsingProductNameFilterMatchType.Contains;
        _matchTypeDescription = MatchTypeDescriptionsList[RemoveMsiUsingProductNameFilterMatchType.Contains];
        _valueDescription = ValueDescriptionsList[RemoveMsiUsingProductNameFilterMatchType.Contains];
    }

    public RemoveMsiUsingProductNameFilterViewModel(RemoveMsiUsingProductNameFilterViewModel self) : base()
    {
        _dialogTitle = "Edit filter";
        _property = self.Property;
        // A null source match type falls back to the enum's default value, so the .Value reads
        // below cannot throw.
        _matchType = self.MatchType.GetValueOrDefault();
        _value = self.Value;
        // Is64BitApplication already reads the _property set above. Because fields are written
        // directly, the copied Value is not reset by OnPropertyChanged.
        _isMatchTypeComboBoxEnabled = !Is64BitApplication;
        _matchTypeDescription = MatchTypeDescriptionsList[_matchType.Value];
        _valueDescription = ValueDescriptionsList[_matchType.Value];
    }

    [ObservableProperty, Required(ErrorMessage = "Property is required."), NotifyDataErrorInfo, NotifyPropertyChangedFor(nameof(Is64BitApplication))] private RemoveMsiUsingProductNameFilterProperty? _property;

    partial void OnPropertyChanged(RemoveMsiUsingProductNameFilterProperty? value)
    {
        // Runs on every Property change. Even switching between two non-64-bit properties discards
        // the typed value.
        if (Is64BitApplication)
        {
            Value = PsTrue;
            MatchType = RemoveMsiUsingProductNameFilterMatchType.Exact;
            IsMatchTypeComboBoxEnabled = false;
            // Setting Value triggers validation. Clearing its errors afterwards stops a Required
            // error from showing right after the automatic change.
            ClearErrors(nameof(Value));
        }
        else if (!Is64BitApplication)
        {
            Value = null;
            IsMatchTypeComboBoxEnabled = true;
            ClearErrors(nameof(Value));
        }
    }

    [ObservableProperty, Required(ErrorMessage = "Match type is required."), NotifyDataErrorInfo] private RemoveMsiUsingProductNameFilterMatchType? _matchType;

    partial void OnMatchTypeChanged(RemoveMsiUsingProductNameFilterMatchType? oldValue, RemoveMsiUsingProductNameFilterMatchType? newValue)
    {
        // A cleared selection arrives as null; indexing the dictionaries with it would throw, so
        // the old descriptions are kept.
        if (newValue != null)
        {
            MatchTypeDescription = MatchTypeDescriptionsList[newValue.Value];
            ValueDescription = ValueDescriptionsList[newValue.Value];
        }
    }

    [ObservableProperty, Required(ErrorMessage = "Value is required."), NotifyDataErrorInfo, NotifyPropertyChangedFor(nameof(ValueDisplay))] private string? _value;

    [ObservableProperty] private bool _isMatchTypeComboBoxEnabled = true;
    [ObservableProperty] private string? _matchTypeDescription;
    [ObservableProperty] private string? _valueDescription;
    [ObservableProperty] private string? _dialogTitle;

    public bool Is64BitApplication => Property.GetValueOrDefault() == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication;

    public string? ValueDisplay
    {
        get
        {
            // Translates stored literals for display, for example "$false" gives "False". Any
            // value not in the table gives null rather than the raw text.
            if (Is64BitApplication && Value is not null)
            {
                return !Is64BitApplicationValues.TryGetValue(Value, out string? readableValue) ? (string?)null : readableValue;
            }

            return Value;
        }
    }

    /// <summary>
    /// Returns a copy of this instance.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModel Clone()
    {
        return new RemoveMsiUsingProductNameFilterViewModel(this);
    }

    [RelayCommand, RequiresUnreferencedCode("The type of the current instance cannot be statically discovered.")]
    private void Save()
    {
        // Save does nothing but call the base class's Validate; it stores and closes nothing
        // itself.
        Validate();
    }
}
