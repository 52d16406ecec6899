using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using global::CommunityToolkit.WinUI.Controls;
using global::CommunityToolkit.WinUI.Converters;
using global::DevWinUI;
using global::SelraTix.WinUI.Commons.Controls;
using global::SelraTix.WinUI.Commons.Converters;
using global::SelraTix.WinUI.Commons.Dialogs;
using global::SelraTix.WinUI.Commons.Helpers;
using global::Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;

namespace GarvoMex.GarvoMex_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {

        private List<IXamlMetadataProvider> _otherProviders;
        private List<IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    List<IXamlMetadataProvider> otherProviders = new List<IXamlMetadataProvider>();
                    IXamlMetadataProvider xmlmdProvider;

                    xmlmdProvider = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    otherProviders.Add(xmlmdProvider);

                    xmlmdProvider = new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(xmlmdProvider);

                    xmlmdProvider = new global::DevWinUI.DevWinUI_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(xmlmdProvider);

                    xmlmdProvider = new global::SelraTix.WinUI.Commons.SelraTix_WinUI_Commons_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(xmlmdProvider);


                    _otherProviders = otherProviders;
                }
                return _otherProviders;
            }
        }
        private IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            IXamlType xamlType = null;
            IXamlType foundXamlType = null;

            foreach (IXamlMetadataProvider xmlmdProvider in OtherProviders)
            {
                xamlType = xmlmdProvider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    foundXamlType = xamlType;
                }
            }
            return foundXamlType;
        }

        private IXamlType CheckOtherMetadataProvidersForType(Type type)
        {
            IXamlType xamlType = null;
            IXamlType foundXamlType = null;

            foreach (IXamlMetadataProvider xmlmdProvider in OtherProviders)
            {
                xamlType = xmlmdProvider.GetXamlType(type);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    foundXamlType = xamlType;
                }
            }
            return foundXamlType;
        }
        // Property Getters and Setters
        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources;
        }
        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources = (bool)Value;
        }
        private object get_1_BoolToObjectConverter_FalseValue(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).FalseValue;
        }
        private void set_1_BoolToObjectConverter_FalseValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).FalseValue = Value;
        }
        private object get_2_BoolToObjectConverter_TrueValue(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).TrueValue;
        }
        private void set_2_BoolToObjectConverter_TrueValue(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Converters.BoolToObjectConverter)instance).TrueValue = Value;
        }
        private object get_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenNotSet;
        }
        private void set_3_VisibilityBasedOnContentConverter_VisibilityWhenNotSet(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenNotSet = (global::Microsoft.UI.Xaml.Visibility)Value;
        }
        private object get_4_VisibilityBasedOnContentConverter_VisibilityWhenSet(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenSet;
        }
        private void set_4_VisibilityBasedOnContentConverter_VisibilityWhenSet(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Converters.VisibilityBasedOnContentConverter)instance).VisibilityWhenSet = (global::Microsoft.UI.Xaml.Visibility)Value;
        }
        private object get_5_SettingsExpander_Content(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Content;
        }
        private void set_5_SettingsExpander_Content(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Content = Value;
        }
        private object get_6_SettingsExpander_Description(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Description;
        }
        private void set_6_SettingsExpander_Description(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Description = Value;
        }
        private object get_7_SettingsExpander_Header(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Header;
        }
        private void set_7_SettingsExpander_Header(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Header = Value;
        }
        private object get_8_SettingsExpander_HeaderIcon(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).HeaderIcon;
        }
        private void set_8_SettingsExpander_HeaderIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }
        private object get_9_SettingsExpander_IsExpanded(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).IsExpanded;
        }
        private void set_9_SettingsExpander_IsExpanded(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).IsExpanded = (bool)Value;
        }
        private object get_10_SettingsExpander_Items(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Items;
        }
        private void set_10_SettingsExpander_Items(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).Items = (global::System.Collections.Generic.IList<object>)Value;
        }
        private object get_11_SettingsExpander_ItemsSource(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsSource;
        }
        private void set_11_SettingsExpander_ItemsSource(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsSource = Value;
        }
        private object get_12_SettingsExpander_ItemTemplate(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemTemplate;
        }
        private void set_12_SettingsExpander_ItemTemplate(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemTemplate = Value;
        }
        private object get_13_SettingsExpander_ItemContainerStyleSelector(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemContainerStyleSelector;
        }
        private void set_13_SettingsExpander_ItemContainerStyleSelector(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemContainerStyleSelector = (global::Microsoft.UI.Xaml.Controls.StyleSelector)Value;
        }
        private object get_14_SettingsExpander_ItemsHeader(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsHeader;
        }
        private void set_14_SettingsExpander_ItemsHeader(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsHeader = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_15_SettingsExpander_ItemsFooter(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsFooter;
        }
        private void set_15_SettingsExpander_ItemsFooter(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsExpander)instance).ItemsFooter = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_16_SettingsCard_Description(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description;
        }
        private void set_16_SettingsCard_Description(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description = Value;
        }
        private object get_17_SettingsCard_Header(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header;
        }
        private void set_17_SettingsCard_Header(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header = Value;
        }
        private object get_18_SettingsCard_HeaderIcon(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon;
        }
        private void set_18_SettingsCard_HeaderIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }
        private object get_19_SettingsCard_ActionIcon(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon;
        }
        private void set_19_SettingsCard_ActionIcon(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }
        private object get_20_SettingsCard_ActionIconToolTip(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip;
        }
        private void set_20_SettingsCard_ActionIconToolTip(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip = (string)Value;
        }
        private object get_21_SettingsCard_IsClickEnabled(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled;
        }
        private void set_21_SettingsCard_IsClickEnabled(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled = (bool)Value;
        }
        private object get_22_SettingsCard_ContentAlignment(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment;
        }
        private void set_22_SettingsCard_ContentAlignment(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment = (global::CommunityToolkit.WinUI.Controls.ContentAlignment)Value;
        }
        private object get_23_SettingsCard_IsActionIconVisible(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible;
        }
        private void set_23_SettingsCard_IsActionIconVisible(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible = (bool)Value;
        }
        private object get_24_SettingsCardTextBox_DialogWidth(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DialogWidth;
        }
        private void set_24_SettingsCardTextBox_DialogWidth(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DialogWidth = (double)Value;
        }
        private object get_25_SettingsCardTextBox_Label(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Label;
        }
        private void set_25_SettingsCardTextBox_Label(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Label = (string)Value;
        }
        private object get_26_SettingsCardTextBox_Text(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Text;
        }
        private void set_26_SettingsCardTextBox_Text(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).Text = (string)Value;
        }
        private object get_27_SettingsCardTextBox_EditCommand(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).EditCommand;
        }
        private void set_27_SettingsCardTextBox_EditCommand(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).EditCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_28_SettingsCardTextBox_AcceptsReturn(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).AcceptsReturn;
        }
        private void set_28_SettingsCardTextBox_AcceptsReturn(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).AcceptsReturn = (bool)Value;
        }
        private object get_29_SettingsCardTextBox_VariableMaxWidth(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).VariableMaxWidth;
        }
        private void set_29_SettingsCardTextBox_VariableMaxWidth(object instance, object Value)
        {
            ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).VariableMaxWidth = (double)Value;
        }
        private object get_30_SettingsCardTextBox_DefaultEditCommand(object instance)
        {
            return ((global::SelraTix.WinUI.Commons.Controls.SettingsCardTextBox)instance).DefaultEditCommand;
        }
        private object get_31_NumberBox_SpinButtonPlacementMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode;
        }
        private void set_31_NumberBox_SpinButtonPlacementMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode)Value;
        }
        private object get_32_NumberBox_Value(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value;
        }
        private void set_32_NumberBox_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value = (double)Value;
        }
        private object get_33_NumberBox_AcceptsExpression(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression;
        }
        private void set_33_NumberBox_AcceptsExpression(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression = (bool)Value;
        }
        private object get_34_NumberBox_Description(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description;
        }
        private void set_34_NumberBox_Description(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description = Value;
        }
        private object get_35_NumberBox_Header(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header;
        }
        private void set_35_NumberBox_Header(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header = Value;
        }
        private object get_36_NumberBox_HeaderTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate;
        }
        private void set_36_NumberBox_HeaderTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_37_NumberBox_IsWrapEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled;
        }
        private void set_37_NumberBox_IsWrapEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled = (bool)Value;
        }
        private object get_38_NumberBox_LargeChange(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange;
        }
        private void set_38_NumberBox_LargeChange(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange = (double)Value;
        }
        private object get_39_NumberBox_Maximum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum;
        }
        private void set_39_NumberBox_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum = (double)Value;
        }
        private object get_40_NumberBox_Minimum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum;
        }
        private void set_40_NumberBox_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum = (double)Value;
        }
        private object get_41_NumberBox_NumberFormatter(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter;
        }
        private void set_41_NumberBox_NumberFormatter(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter = (global::Windows.Globalization.NumberFormatting.INumberFormatter2)Value;
        }
        private object get_42_NumberBox_PlaceholderText(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText;
        }
        private void set_42_NumberBox_PlaceholderText(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText = (string)Value;
        }
        private object get_43_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PreventKeyboardDisplayOnProgrammaticFocus;
        }
        private void set_43_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PreventKeyboardDisplayOnProgrammaticFocus = (bool)Value;
        }
        private object get_44_NumberBox_SelectionFlyout(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionFlyout;
        }
        private void set_44_NumberBox_SelectionFlyout(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionFlyout = (global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)Value;
        }
        private object get_45_NumberBox_SelectionHighlightColor(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionHighlightColor;
        }
        private void set_45_NumberBox_SelectionHighlightColor(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionHighlightColor = (global::Microsoft.UI.Xaml.Media.SolidColorBrush)Value;
        }
        private object get_46_NumberBox_SmallChange(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SmallChange;
        }
        private void set_46_NumberBox_SmallChange(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SmallChange = (double)Value;
        }
        private object get_47_NumberBox_Text(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Text;
        }
        private void set_47_NumberBox_Text(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Text = (string)Value;
        }
        private object get_48_NumberBox_TextReadingOrder(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).TextReadingOrder;
        }
        private void set_48_NumberBox_TextReadingOrder(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).TextReadingOrder = (global::Microsoft.UI.Xaml.TextReadingOrder)Value;
        }
        private object get_49_NumberBox_ValidationMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).ValidationMode;
        }
        private void set_49_NumberBox_ValidationMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).ValidationMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode)Value;
        }
        private object get_50_ImageHelpers_Source(object instance)
        {
            return global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.GetSource((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_50_ImageHelpers_Source(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.SetSource((global::Microsoft.UI.Xaml.DependencyObject)instance, Value);
        }
        private object get_51_ImageHelpers_UseDecodePixelSize(object instance)
        {
            return global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.GetUseDecodePixelSize((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_51_ImageHelpers_UseDecodePixelSize(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.SetUseDecodePixelSize((global::Microsoft.UI.Xaml.DependencyObject)instance, (bool)Value);
        }
        private object get_52_ImageHelpers_BitmapImage(object instance)
        {
            return global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.GetBitmapImage((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_52_ImageHelpers_BitmapImage(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Helpers.ImageHelpers.SetBitmapImage((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage)Value);
        }
        private object get_53_DialogHelper_CloseButtonText(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetCloseButtonText((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_53_DialogHelper_CloseButtonText(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetCloseButtonText((global::Microsoft.UI.Xaml.DependencyObject)instance, (string)Value);
        }
        private object get_54_DialogHelper_Height(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetHeight((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_54_DialogHelper_Height(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetHeight((global::Microsoft.UI.Xaml.DependencyObject)instance, (double)Value);
        }
        private object get_55_DialogHelper_PrimaryButtonText(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetPrimaryButtonText((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_55_DialogHelper_PrimaryButtonText(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetPrimaryButtonText((global::Microsoft.UI.Xaml.DependencyObject)instance, (string)Value);
        }
        private object get_56_DialogHelper_Title(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetTitle((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_56_DialogHelper_Title(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetTitle((global::Microsoft.UI.Xaml.DependencyObject)instance, (string)Value);
        }
        private object get_57_DialogHelper_Width(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetWidth((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_57_DialogHelper_Width(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetWidth((global::Microsoft.UI.Xaml.DependencyObject)instance, (double)Value);
        }
        private object get_58_DialogHelper_DoNotCloseOnPrimaryButtonClick(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetDoNotCloseOnPrimaryButtonClick((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_58_DialogHelper_DoNotCloseOnPrimaryButtonClick(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetDoNotCloseOnPrimaryButtonClick((global::Microsoft.UI.Xaml.DependencyObject)instance, (bool)Value);
        }
        private object get_59_DialogHelper_PrimaryButtonCommand(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetPrimaryButtonCommand((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_59_DialogHelper_PrimaryButtonCommand(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetPrimaryButtonCommand((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::System.Windows.Input.ICommand)Value);
        }
        private object get_60_DialogHelper_CanUserClose(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetCanUserClose((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_60_DialogHelper_CanUserClose(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetCanUserClose((global::Microsoft.UI.Xaml.DependencyObject)instance, (bool)Value);
        }
        private object get_61_DialogHelper_CloseButtonCommand(object instance)
        {
            return global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.GetCloseButtonCommand((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_61_DialogHelper_CloseButtonCommand(object instance, object Value)
        {
            global::SelraTix.WinUI.Commons.Dialogs.DialogHelper.SetCloseButtonCommand((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::System.Windows.Input.ICommand)Value);
        }
        private object get_62_ColorPicker_ColorSpectrumShape(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).ColorSpectrumShape;
        }
        private void set_62_ColorPicker_ColorSpectrumShape(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).ColorSpectrumShape = (global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape)Value;
        }
        private object get_63_ColorPicker_IsAlphaEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaEnabled;
        }
        private void set_63_ColorPicker_IsAlphaEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaEnabled = (bool)Value;
        }
        private object get_64_ColorPicker_IsAlphaSliderVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaSliderVisible;
        }
        private void set_64_ColorPicker_IsAlphaSliderVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaSliderVisible = (bool)Value;
        }
        private object get_65_ColorPicker_IsAlphaTextInputVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaTextInputVisible;
        }
        private void set_65_ColorPicker_IsAlphaTextInputVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsAlphaTextInputVisible = (bool)Value;
        }
        private object get_66_ColorPicker_IsColorChannelTextInputVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsColorChannelTextInputVisible;
        }
        private void set_66_ColorPicker_IsColorChannelTextInputVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsColorChannelTextInputVisible = (bool)Value;
        }
        private object get_67_ColorPicker_IsColorSliderVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsColorSliderVisible;
        }
        private void set_67_ColorPicker_IsColorSliderVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsColorSliderVisible = (bool)Value;
        }
        private object get_68_ColorPicker_IsHexInputVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsHexInputVisible;
        }
        private void set_68_ColorPicker_IsHexInputVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsHexInputVisible = (bool)Value;
        }
        private object get_69_ColorPicker_IsMoreButtonVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsMoreButtonVisible;
        }
        private void set_69_ColorPicker_IsMoreButtonVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).IsMoreButtonVisible = (bool)Value;
        }
        private object get_70_ColorPicker_Color(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).Color;
        }
        private void set_70_ColorPicker_Color(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).Color = (global::Windows.UI.Color)Value;
        }
        private object get_71_ColorPicker_ColorSpectrumComponents(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ColorPicker)instance).ColorSpectrumComponents;
        }
    }
}
