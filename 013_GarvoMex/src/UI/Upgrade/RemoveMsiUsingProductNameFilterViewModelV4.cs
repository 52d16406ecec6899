/*
 * Holds one filter (a product property, a match type and a value) for a dialog that adds or edits
 * it, and checks these fields with data annotations. Static lookup tables fill the combo boxes and
 * supply the help text for each match type. The default constructor sets up a new filter, while
 * the copy constructor, used by Clone, loads an existing one without running change hooks.
 * Choosing Is64BitApplication forces the value to $true and the match type to Equals, and locks
 * the match type combo. Save runs validation.
 */
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using GarvoMex.UI.Validation;

using GarvoMex.AppDeployToolkit.V4;

using RemoveMsiUsingProductNameFilterScript = GarvoMex.AppDeployToolkit.V4.RemoveMsiUsingProductNameFilterScript;

namespace GarvoMex.UI.Upgrade;

internal partial class RemoveMsiUsingProductNameFilterViewModelV4 : ObservableValidatorExt
{
    private const string PsTrue = "$true";
    private const string ValueDescriptionPrepend = "Value that will be used to filter applications.";

    /// <summary>
    /// Holds every enum value in declaration order. These are the items of the Properties combo
    /// box.
    /// </summary>
    private static readonly ImmutableList<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty> PropertiesList = ImmutableList.Create(Enum.GetValues<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty>().ToArray());
    /// <summary>
    /// Each key is the enum name string that is stored in MatchType, and each value is the label
    /// shown to the user. Every key must also exist in both description dictionaries, because the
    /// lookups index them directly and a missing key throws KeyNotFoundException.
    /// </summary>
    private static readonly ImmutableList<KeyValuePair<string, string>> MatchTypeList =
    [
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(), "Equals"),
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(), "Not Equals"),
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Like.ToString(), "Like"),
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(), "Not Like"),
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Match.ToString(), "Match"),
        new KeyValuePair<string, string>(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(), "Not Match")
    ];
    /// <summary>
    /// Maps the literal stored in Value to display text. For example, "$true" is shown as "True".
    /// </summary>
    private static readonly ImmutableDictionary<string, string> Is64BitApplicationValuesList = new Dictionary<string, string>
    {
        {
            PsTrue, bool.TrueString
        },
        {
            "$false", bool.FalseString
        }
    }.ToImmutableDictionary();

    /// <summary>
    /// This table is indexed by MatchType in both constructors and in OnMatchTypeChanged.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> MatchTypeDescriptionsList = new Dictionary<string, string>
    {
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(),
            "Matches if the values are exactly equal."
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(),
            "Matches if the values are not equal."
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Like.ToString(),
            "Matches the string and allows use of wildcard characters."
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(),
            "Matches the string and allows use of wildcard characters."
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Match.ToString(),
            "Matches if the value fits the regular expression pattern."
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(),
            "Matches if the value does not fit the regular expression pattern."
        }
    }.ToImmutableDictionary();

    /// <summary>
    /// Picks the example text by match type. Like and NotLike show a wildcard example, and Match
    /// and NotMatch show a regular-expression example.
    /// </summary>
    private static readonly ImmutableDictionary<string, string> ValueDescriptionsList = new Dictionary<string, string>
    {
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Equals.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'"
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotEquals.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update 45'"
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Like.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'"
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotLike.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update*'"
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Match.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'"
        },
        {
            RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.NotMatch.ToString(),
            $"{ValueDescriptionPrepend} Example: 'Java 8 Update \\d\\d'"
        }
    }.ToImmutableDictionary();

    /// <summary>
    /// Also raises a change for Is64BitApplication, so bindings on that property refresh. The
    /// generated setter calls OnPropertyChanged after the value changes.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Property is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(Is64BitApplication))]
    private RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty? _property;

    [ObservableProperty]
    [Required(ErrorMessage = "Match type is required.")]
    [NotifyDataErrorInfo]
    private string _matchType;

    /// <summary>
    /// Also raises a change for ValueDisplay, so the text derived from Value refreshes.
    /// </summary>
    [ObservableProperty]
    [Required(ErrorMessage = "Value is required.")]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(ValueDisplay))]
    private string? _value;

    /// <summary>
    /// This stays false while Is64BitApplication is selected, so the forced Equals match type can't
    /// be changed.
    /// </summary>
    [ObservableProperty] private bool _isMatchTypeComboBoxEnabled = true;
    [ObservableProperty] private string _matchTypeDescription;
    [ObservableProperty] private string _valueDescription;
    [ObservableProperty] private string? _dialogTitle;

    public bool Is64BitApplication => Property == RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication;

    /// <summary>
    /// For Is64BitApplication, the stored literal is translated: "$true" becomes "True", and a
    /// value missing from the table becomes null. For any other property, Value is shown unchanged.
    /// </summary>
    public string? ValueDisplay => Is64BitApplication && Value is not null ? (Is64BitApplicationValues.TryGetValue(Value, out var displayName) ? displayName : null) : Value;

    /// <summary>
    /// Sets up the "Add filter" state with DisplayName and Equals. Value stays null, so the
    /// Required check fails until the user enters a value.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV4()
    {
        // The backing fields are assigned directly, so no change notification is raised and
        // OnPropertyChanged can't reset Value during construction.
        _dialogTitle = "Add filter";
        _property = RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty.DisplayName;
        _matchType = RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Equals.ToString();
        _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
        _valueDescription = ValueDescriptionsList[_matchType];
    }

    public static ImmutableList<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty> Properties => PropertiesList;

    public static ImmutableList<KeyValuePair<string, string>> MatchTypes => MatchTypeList;

    public static ImmutableDictionary<string, string> Is64BitApplicationValues => Is64BitApplicationValuesList;

    /// <summary>
    /// Copies the backing fields from the source so that OnPropertyChanged doesn't run. Otherwise
    /// the stored value would be cleared or replaced with $true.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV4(RemoveMsiUsingProductNameFilterViewModelV4 self)
    {
        _dialogTitle = "Edit filter";

        _property = self._property;
        _matchType = self._matchType;
        _value = self._value;

        // Compares the name of the selected property with Is64BitApplication. A loaded 64-bit
        // filter keeps its match type locked.
        if (nameof(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication).Equals(_property.SafeToString()))
        {
            IsMatchTypeComboBoxEnabled = false;
        }

        // If the match type is empty, both descriptions are left unset rather than risking a
        // failed lookup.
        if (_matchType.IsNotEmpty())
        {
            _matchTypeDescription = MatchTypeDescriptionsList[_matchType];
            _valueDescription = ValueDescriptionsList[_matchType];
        }
    }

    /// <summary>
    /// Returns an "Edit filter" copy built by the copy constructor.
    /// </summary>
    public RemoveMsiUsingProductNameFilterViewModelV4 Clone()
    {
        return new RemoveMsiUsingProductNameFilterViewModelV4(this);
    }

    /// <summary>
    /// Setting MatchType here also runs OnMatchTypeChanged, which refreshes both descriptions.
    /// </summary>
    partial void OnPropertyChanged(RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty? value)
    {
        if (Is64BitApplication)
        {
            Value = PsTrue;
            MatchType = RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Equals.ToString();

            IsMatchTypeComboBoxEnabled = false;
            // Assigning Value can record a validation error. Clearing it means the user sees no
            // error until they save.
            ClearErrors(nameof(Value));
        }
        else if (!Is64BitApplication)
        {
            // Moving away from Is64BitApplication drops any existing value, including a forced
            // $true, so the user must enter a new value.
            Value = null;
            IsMatchTypeComboBoxEnabled = true;
            ClearErrors(nameof(Value));
        }
    }

    /// <summary>
    /// A null or empty match type leaves the previous description text in place.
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
    /// The generator exposes this method as SaveCommand. It only calls Validate, and it neither
    /// closes the dialog nor returns a result.
    /// </summary>
    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
