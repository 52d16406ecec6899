using System.Diagnostics.CodeAnalysis;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// The view a dialog manager builds for a view model (see DialogManager).
/// </summary>
public record TypeDescriptor([property: DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] Type Type);
