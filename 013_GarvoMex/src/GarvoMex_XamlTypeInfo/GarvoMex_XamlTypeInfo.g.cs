#pragma warning disable 1591

namespace GarvoMex.GarvoMex_XamlTypeInfo
{
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Input;
    using global::Microsoft.UI.Xaml.Markup;

    using global::System;
    using global::System.Collections.Generic;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2506")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            
            XamlSystemBaseType type = null;
            string typeName = _typeNameTable[typeIndex];
            Type userType = _typeTable[typeIndex];

            switch (typeIndex)
            {
                case 0: // Microsoft.UI.Xaml.Controls.XamlControlsResources
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                        userTypeInfo.Activator = Activate_0_XamlControlsResources;
                        userTypeInfo.StaticInitializer = StaticInitializer_0_XamlControlsResources;
                        userTypeInfo.DictionaryAdd = MapAdd_0_XamlControlsResources;

                        userTypeInfo.AddMemberName("UseCompactResources");
                        type = userTypeInfo;                    
                    }
                    break;
                case 1:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 2:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 3:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 4: // BoolNegationConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_4_BoolNegationConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_4_BoolNegationConverter;                        
                        type = userTypeInfo;                    
                    }
                    break;
                case 5: // BoolToVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("CommunityToolkit.WinUI.Converters.BoolToObjectConverter"));
                        userTypeInfo.Activator = Activate_5_BoolToVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_5_BoolToVisibilityConverter;                        
                        type = userTypeInfo;                    
                    }
                    break;
                case 6: // CommunityToolkit.WinUI.Converters.BoolToObjectConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.Activator = Activate_6_BoolToObjectConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_6_BoolToObjectConverter;

                        userTypeInfo.AddMemberName("FalseValue");
                        userTypeInfo.AddMemberName("TrueValue");
                        type = userTypeInfo;                    
                    }
                    break;
                case 7:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 8: // VisibilityBasedOnContentConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_8_VisibilityBasedOnContentConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_8_VisibilityBasedOnContentConverter;

                        userTypeInfo.AddMemberName("VisibilityWhenNotSet");
                        userTypeInfo.AddMemberName("VisibilityWhenSet");
                        type = userTypeInfo;                    
                    }
                    break;
                case 9:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 10: // GarvoMex.ViewModels.ViewModelLocator
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_10_ViewModelLocator;
                        userTypeInfo.StaticInitializer = StaticInitializer_10_ViewModelLocator;

                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 11: // CommunityToolkit.WinUI.Controls.SettingsExpander
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_11_SettingsExpander;
                        userTypeInfo.StaticInitializer = StaticInitializer_11_SettingsExpander;

                        userTypeInfo.SetContentPropertyName("CommunityToolkit.WinUI.Controls.SettingsExpander.Content");
                        userTypeInfo.AddMemberName("Content");
                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderIcon");
                        userTypeInfo.AddMemberName("IsExpanded");
                        userTypeInfo.AddMemberName("Items");
                        userTypeInfo.AddMemberName("ItemsSource");
                        userTypeInfo.AddMemberName("ItemTemplate");
                        userTypeInfo.AddMemberName("ItemContainerStyleSelector");
                        userTypeInfo.AddMemberName("ItemsHeader");
                        userTypeInfo.AddMemberName("ItemsFooter");
                        type = userTypeInfo;                    
                    }
                    break;
                case 12:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 13:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 14: // System.Collections.Generic.IList<object>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_14_IList;
                        userTypeInfo.CollectionAdd = VectorAdd_14_IList;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 15:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 16:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 17: // CommunityToolkit.WinUI.Controls.SettingsCard
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.ButtonBase"));
                        userTypeInfo.Activator = Activate_17_SettingsCard;
                        userTypeInfo.StaticInitializer = StaticInitializer_17_SettingsCard;

                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderIcon");
                        userTypeInfo.AddMemberName("ActionIcon");
                        userTypeInfo.AddMemberName("ActionIconToolTip");
                        userTypeInfo.AddMemberName("IsClickEnabled");
                        userTypeInfo.AddMemberName("ContentAlignment");
                        userTypeInfo.AddMemberName("IsActionIconVisible");
                        type = userTypeInfo;                    
                    }
                    break;
                case 18:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 19:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 20:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 21: // CommunityToolkit.WinUI.Controls.ContentAlignment
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_21_ContentAlignment;

                        userTypeInfo.AddEnumValue("Right", CommunityToolkit.WinUI.Controls.ContentAlignment.Right);
                        userTypeInfo.AddEnumValue("Left", CommunityToolkit.WinUI.Controls.ContentAlignment.Left);
                        userTypeInfo.AddEnumValue("Vertical", CommunityToolkit.WinUI.Controls.ContentAlignment.Vertical);
                        type = userTypeInfo;                    
                    }
                    break;
                case 22: // System.Enum
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                        userTypeInfo.StaticInitializer = StaticInitializer_22_Enum;
                        type = userTypeInfo;                    
                    }
                    break;
                case 23: // System.ValueType
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_23_ValueType;
                        type = userTypeInfo;                    
                    }
                    break;
                case 24: // SettingsCardTextBox
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_24_SettingsCardTextBox;
                        userTypeInfo.StaticInitializer = StaticInitializer_24_SettingsCardTextBox;

                        userTypeInfo.AddMemberName("DialogWidth");
                        userTypeInfo.AddMemberName("Label");
                        userTypeInfo.AddMemberName("Text");
                        userTypeInfo.AddMemberName("EditCommand");
                        userTypeInfo.AddMemberName("AcceptsReturn");
                        userTypeInfo.AddMemberName("VariableMaxWidth");
                        userTypeInfo.AddMemberName("DefaultEditCommand");
                        type = userTypeInfo;                    
                    }
                    break;
                case 25:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 26: // System.Windows.Input.ICommand
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_26_ICommand;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 27: // CommunityToolkit.Mvvm.Input.IAsyncRelayCommand
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_27_IAsyncRelayCommand;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 28: // GarvoMex.Converters.PowerShellHexColorStringToARGBStringConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_28_PowerShellHexColorStringToARGBStringConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_28_PowerShellHexColorStringToARGBStringConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 29: // Microsoft.UI.Xaml.Controls.NumberBox
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_29_NumberBox;
                        userTypeInfo.StaticInitializer = StaticInitializer_29_NumberBox;

                        userTypeInfo.AddMemberName("SpinButtonPlacementMode");
                        userTypeInfo.AddMemberName("Value");
                        userTypeInfo.AddMemberName("AcceptsExpression");
                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderTemplate");
                        userTypeInfo.AddMemberName("IsWrapEnabled");
                        userTypeInfo.AddMemberName("LargeChange");
                        userTypeInfo.AddMemberName("Maximum");
                        userTypeInfo.AddMemberName("Minimum");
                        userTypeInfo.AddMemberName("NumberFormatter");
                        userTypeInfo.AddMemberName("PlaceholderText");
                        userTypeInfo.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                        userTypeInfo.AddMemberName("SelectionFlyout");
                        userTypeInfo.AddMemberName("SelectionHighlightColor");
                        userTypeInfo.AddMemberName("SmallChange");
                        userTypeInfo.AddMemberName("Text");
                        userTypeInfo.AddMemberName("TextReadingOrder");
                        userTypeInfo.AddMemberName("ValidationMode");
                        type = userTypeInfo;                    
                    }
                    break;
                case 30: // Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_30_NumberBoxSpinButtonPlacementMode;

                        userTypeInfo.AddEnumValue("Hidden", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                        userTypeInfo.AddEnumValue("Compact", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                        userTypeInfo.AddEnumValue("Inline", Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                        type = userTypeInfo;                    
                    }
                    break;
                case 31:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 32: // Windows.Globalization.NumberFormatting.INumberFormatter2
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_32_INumberFormatter2;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 33:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 34:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 35:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 36: // Microsoft.UI.Xaml.Controls.NumberBoxValidationMode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_36_NumberBoxValidationMode;

                        userTypeInfo.AddEnumValue("InvalidInputOverwritten", Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                        userTypeInfo.AddEnumValue("Disabled", Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                        type = userTypeInfo;                    
                    }
                    break;
                case 37: // ImageHelpers
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_37_ImageHelpers;

                        userTypeInfo.AddMemberName("Source");
                        userTypeInfo.AddMemberName("UseDecodePixelSize");
                        userTypeInfo.AddMemberName("BitmapImage");
                        type = userTypeInfo;                    
                    }
                    break;
                case 38:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 39: // GarvoMex.Views.ConfigPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_39_ConfigPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_39_ConfigPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 40:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 41:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 42: // DialogHelper
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_42_DialogHelper;
                        userTypeInfo.StaticInitializer = StaticInitializer_42_DialogHelper;

                        userTypeInfo.AddMemberName("CloseButtonText");
                        userTypeInfo.AddMemberName("Height");
                        userTypeInfo.AddMemberName("PrimaryButtonText");
                        userTypeInfo.AddMemberName("Title");
                        userTypeInfo.AddMemberName("Width");
                        userTypeInfo.AddMemberName("DoNotCloseOnPrimaryButtonClick");
                        userTypeInfo.AddMemberName("PrimaryButtonCommand");
                        userTypeInfo.AddMemberName("CanUserClose");
                        userTypeInfo.AddMemberName("CloseButtonCommand");
                        type = userTypeInfo;                    
                    }
                    break;
                case 43: // Microsoft.UI.Xaml.Controls.ColorPicker
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_43_ColorPicker;
                        userTypeInfo.StaticInitializer = StaticInitializer_43_ColorPicker;

                        userTypeInfo.AddMemberName("ColorSpectrumShape");
                        userTypeInfo.AddMemberName("IsAlphaEnabled");
                        userTypeInfo.AddMemberName("IsAlphaSliderVisible");
                        userTypeInfo.AddMemberName("IsAlphaTextInputVisible");
                        userTypeInfo.AddMemberName("IsColorChannelTextInputVisible");
                        userTypeInfo.AddMemberName("IsColorSliderVisible");
                        userTypeInfo.AddMemberName("IsHexInputVisible");
                        userTypeInfo.AddMemberName("IsMoreButtonVisible");
                        userTypeInfo.AddMemberName("Color");
                        userTypeInfo.AddMemberName("ColorSpectrumComponents");
                        userTypeInfo.AddMemberName("IsColorPreviewVisible");
                        userTypeInfo.AddMemberName("IsColorSpectrumVisible");
                        userTypeInfo.AddMemberName("MaxHue");
                        userTypeInfo.AddMemberName("MaxSaturation");
                        userTypeInfo.AddMemberName("MaxValue");
                        userTypeInfo.AddMemberName("MinHue");
                        userTypeInfo.AddMemberName("MinSaturation");
                        userTypeInfo.AddMemberName("MinValue");
                        userTypeInfo.AddMemberName("Orientation");
                        userTypeInfo.AddMemberName("PreviousColor");
                        type = userTypeInfo;                    
                    }
                    break;
                case 44: // Microsoft.UI.Xaml.Controls.ColorSpectrumShape
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_44_ColorSpectrumShape;

                        userTypeInfo.AddEnumValue("Box", Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Box);
                        userTypeInfo.AddEnumValue("Ring", Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Ring);
                        type = userTypeInfo;                    
                    }
                    break;
                case 45: // Windows.UI.Color
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                        userTypeInfo.StaticInitializer = StaticInitializer_45_Color;
                        type = userTypeInfo;                    
                    }
                    break;
                case 46: // Microsoft.UI.Xaml.Controls.ColorSpectrumComponents
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_46_ColorSpectrumComponents;

                        userTypeInfo.AddEnumValue("HueValue", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueValue);
                        userTypeInfo.AddEnumValue("ValueHue", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueHue);
                        userTypeInfo.AddEnumValue("HueSaturation", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueSaturation);
                        userTypeInfo.AddEnumValue("SaturationHue", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationHue);
                        userTypeInfo.AddEnumValue("SaturationValue", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationValue);
                        userTypeInfo.AddEnumValue("ValueSaturation", Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueSaturation);
                        type = userTypeInfo;                    
                    }
                    break;
                case 47:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 48:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 49: // Windows.UI.Color?
                    {
                     XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userTypeInfo.SetBoxedType(GetXamlTypeByName("Windows.UI.Color"));
                    userTypeInfo.BoxInstance = userTypeInfo.BoxType<global::Windows.UI.Color>;;
                    userTypeInfo.StaticInitializer = StaticInitializer_49_Nullable;
                    userTypeInfo.SetIsReturnTypeStub();
                    type = userTypeInfo;
                    
                    }
                    break;
                case 50: // GarvoMex.Controls.PickColorDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_50_PickColorDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_50_PickColorDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 51: // GarvoMex.Helpers.MainMenuPageHelpers
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_51_MainMenuPageHelpers;
                        userTypeInfo.StaticInitializer = StaticInitializer_51_MainMenuPageHelpers;

                        userTypeInfo.AddMemberName("AuxControlsDataContext");
                        userTypeInfo.AddMemberName("SelectedPage");
                        userTypeInfo.AddMemberName("AuxControlsTemplate");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 52: // GarvoMex.Views.MainMenuPageItem
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_52_MainMenuPageItem;
                        userTypeInfo.SetIsReturnTypeStub();
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 53: // CommunityToolkit.Mvvm.ComponentModel.ObservableObject
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_53_ObservableObject;
                        type = userTypeInfo;                    
                    }
                    break;
                case 54: // DataCard
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                        userTypeInfo.Activator = Activate_54_DataCard;
                        userTypeInfo.StaticInitializer = StaticInitializer_54_DataCard;

                        userTypeInfo.AddMemberName("EditCommand");
                        type = userTypeInfo;                    
                    }
                    break;
                case 55: // GarvoMex.Views.DigitalSignaturePage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_55_DigitalSignaturePage;
                        userTypeInfo.StaticInitializer = StaticInitializer_55_DigitalSignaturePage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 56: // ValidatedControl
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                        userTypeInfo.Activator = Activate_56_ValidatedControl;
                        userTypeInfo.StaticInitializer = StaticInitializer_56_ValidatedControl;

                        userTypeInfo.AddMemberName("ValidatedProperty");
                        userTypeInfo.AddMemberName("ValidationContext");
                        userTypeInfo.AddMemberName("Errors");
                        userTypeInfo.AddMemberName("ValidationTemplate");
                        type = userTypeInfo;                    
                    }
                    break;
                case 57: // GarvoMex.Views.PowerShellEditor
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.WebView2"));
                        userTypeInfo.Activator = Activate_57_PowerShellEditor;
                        userTypeInfo.StaticInitializer = StaticInitializer_57_PowerShellEditor;

                        userTypeInfo.AddMemberName("EditedFile");
                        userTypeInfo.AddMemberName("EnableMinimap");
                        userTypeInfo.AddMemberName("Settings");
                        userTypeInfo.AddMemberName("Snippets");
                        userTypeInfo.AddMemberName("StorageId");
                        userTypeInfo.AddMemberName("Text");
                        userTypeInfo.AddMemberName("UsePSES");
                        userTypeInfo.AddMemberName("Workspace");
                        userTypeInfo.AddMemberName("ReferenceFiles");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 58: // Microsoft.UI.Xaml.Controls.WebView2
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                        userTypeInfo.Activator = Activate_58_WebView2;
                        userTypeInfo.StaticInitializer = StaticInitializer_58_WebView2;

                        userTypeInfo.AddMemberName("DefaultBackgroundColor");
                        userTypeInfo.AddMemberName("CanGoBack");
                        userTypeInfo.AddMemberName("CanGoForward");
                        userTypeInfo.AddMemberName("CoreWebView2");
                        userTypeInfo.AddMemberName("Source");
                        type = userTypeInfo;                    
                    }
                    break;
                case 59:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 60: // System.Collections.Generic.IEnumerable<object>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_60_IEnumerable;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 61: // Microsoft.Web.WebView2.Core.CoreWebView2
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_61_CoreWebView2;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 62: // System.Uri
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_62_Uri;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 63: // GarvoMex.Views.EditDetectionScriptDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_63_EditDetectionScriptDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_63_EditDetectionScriptDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 64: // GarvoMex.Views.EditGeneralInfoDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_64_EditGeneralInfoDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_64_EditGeneralInfoDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 65: // GarvoMex.Views.EditNotesDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_65_EditNotesDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_65_EditNotesDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 66: // GarvoMex.Helpers.DropFilesHelper
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_66_DropFilesHelper;
                        userTypeInfo.StaticInitializer = StaticInitializer_66_DropFilesHelper;

                        userTypeInfo.AddMemberName("AllowDrop");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 67: // DetectionMethodVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_67_DetectionMethodVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_67_DetectionMethodVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 68: // GarvoMex.Converters.TabToSpacesConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_68_TabToSpacesConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_68_TabToSpacesConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 69: // GarvoMex.Converters.EmptyOrNullStringToVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_69_EmptyOrNullStringToVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_69_EmptyOrNullStringToVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 70: // Microsoft.UI.Xaml.Controls.Expander
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                        userTypeInfo.Activator = Activate_70_Expander;
                        userTypeInfo.StaticInitializer = StaticInitializer_70_Expander;

                        userTypeInfo.AddMemberName("IsExpanded");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("ExpandDirection");
                        userTypeInfo.AddMemberName("HeaderTemplate");
                        userTypeInfo.AddMemberName("HeaderTemplateSelector");
                        userTypeInfo.AddMemberName("TemplateSettings");
                        type = userTypeInfo;                    
                    }
                    break;
                case 71: // Microsoft.UI.Xaml.Controls.ExpandDirection
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_71_ExpandDirection;

                        userTypeInfo.AddEnumValue("Down", Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                        userTypeInfo.AddEnumValue("Up", Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                        type = userTypeInfo;                    
                    }
                    break;
                case 72:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 73: // Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.StaticInitializer = StaticInitializer_73_ExpanderTemplateSettings;                        
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 74: // ReadOnlyTextBox
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TextBox"));
                        userTypeInfo.Activator = Activate_74_ReadOnlyTextBox;
                        userTypeInfo.StaticInitializer = StaticInitializer_74_ReadOnlyTextBox;
                        type = userTypeInfo;                    
                    }
                    break;
                case 75:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 76:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 77: // Microsoft.UI.Xaml.Controls.DropDownButton
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button"));
                        userTypeInfo.Activator = Activate_77_DropDownButton;
                        userTypeInfo.StaticInitializer = StaticInitializer_77_DropDownButton;
                        type = userTypeInfo;                    
                    }
                    break;
                case 78:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 79: // ColumnSharedSizeHelper
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_79_ColumnSharedSizeHelper;
                        userTypeInfo.StaticInitializer = StaticInitializer_79_ColumnSharedSizeHelper;

                        userTypeInfo.AddMemberName("IsSharedSizeScope");
                        userTypeInfo.AddMemberName("Groups");
                        userTypeInfo.AddMemberName("SharedSizeGroup");
                        type = userTypeInfo;                    
                    }
                    break;
                case 80: // System.Collections.Generic.Dictionary<string,object>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_80_Dictionary;
                        userTypeInfo.DictionaryAdd = MapAdd_80_Dictionary;                        
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 81: // ColumnSharedSizeGroup
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.Activator = Activate_81_ColumnSharedSizeGroup;
                        userTypeInfo.StaticInitializer = StaticInitializer_81_ColumnSharedSizeGroup;
                        type = userTypeInfo;                    
                    }
                    break;
                case 82: // DataDisplayControl
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_82_DataDisplayControl;
                        userTypeInfo.StaticInitializer = StaticInitializer_82_DataDisplayControl;

                        userTypeInfo.AddMemberName("Label");
                        userTypeInfo.AddMemberName("Text");
                        type = userTypeInfo;                    
                    }
                    break;
                case 83: // GarvoMex.Views.GeneralPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_83_GeneralPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_83_GeneralPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 84: // Microsoft.UI.Xaml.Controls.ImageIcon
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconElement"));
                        userTypeInfo.Activator = Activate_84_ImageIcon;
                        userTypeInfo.StaticInitializer = StaticInitializer_84_ImageIcon;

                        userTypeInfo.AddMemberName("Source");
                        type = userTypeInfo;                    
                    }
                    break;
                case 85:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 86: // GarvoMex.Views.ProFeatureDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_86_ProFeatureDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_86_ProFeatureDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 87: // Microsoft.Xaml.Interactivity.Interaction
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_87_Interaction;

                        userTypeInfo.AddMemberName("Behaviors");
                        type = userTypeInfo;                    
                    }
                    break;
                case 88: // Microsoft.Xaml.Interactivity.BehaviorCollection
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                        userTypeInfo.StaticInitializer = StaticInitializer_88_BehaviorCollection;
                        userTypeInfo.CollectionAdd = VectorAdd_88_BehaviorCollection;                        
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 89:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 90: // GarvoMex.Behaviors.ScrollParentWhenHoldingControlBehavior
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.UIElement>"));
                        userTypeInfo.Activator = Activate_90_ScrollParentWhenHoldingControlBehavior;
                        userTypeInfo.StaticInitializer = StaticInitializer_90_ScrollParentWhenHoldingControlBehavior;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 91: // Microsoft.Xaml.Interactivity.Behavior<Microsoft.UI.Xaml.UIElement>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                        userTypeInfo.StaticInitializer = StaticInitializer_91_Behavior;

                        userTypeInfo.AddMemberName("AssociatedObject");
                        type = userTypeInfo;                    
                    }
                    break;
                case 92: // Microsoft.Xaml.Interactivity.Behavior
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.StaticInitializer = StaticInitializer_92_Behavior;

                        userTypeInfo.AddMemberName("AssociatedObject");
                        type = userTypeInfo;                    
                    }
                    break;
                case 93: // GarvoMex.Views.MainActionView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_93_MainActionView;
                        userTypeInfo.StaticInitializer = StaticInitializer_93_MainActionView;

                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderIcon");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 94: // GarvoMex.Views.MainActionsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_94_MainActionsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_94_MainActionsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 95: // GarvoMex.Helpers.ExpanderHelpers
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.StaticInitializer = StaticInitializer_95_ExpanderHelpers;

                        userTypeInfo.AddMemberName("FillGrid");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 96: // Microsoft.UI.Xaml.Thickness
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                        userTypeInfo.StaticInitializer = StaticInitializer_96_Thickness;

                        userTypeInfo.AddMemberName("Left");
                        userTypeInfo.AddMemberName("Top");
                        userTypeInfo.AddMemberName("Right");
                        userTypeInfo.AddMemberName("Bottom");
                        type = userTypeInfo;                    
                    }
                    break;
                case 97: // GarvoMex.Converters.MainMenuContentPaddingConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_97_MainMenuContentPaddingConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_97_MainMenuContentPaddingConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 98: // GarvoMex.Selectors.MainMenuPageItemTemplateSelector
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                        userTypeInfo.Activator = Activate_98_MainMenuPageItemTemplateSelector;
                        userTypeInfo.StaticInitializer = StaticInitializer_98_MainMenuPageItemTemplateSelector;

                        userTypeInfo.AddMemberName("PageTemplate");
                        userTypeInfo.AddMemberName("SeparatorTemplate");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 99: // Microsoft.UI.Xaml.Controls.NavigationViewItem
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase"));
                        userTypeInfo.Activator = Activate_99_NavigationViewItem;
                        userTypeInfo.StaticInitializer = StaticInitializer_99_NavigationViewItem;

                        userTypeInfo.AddMemberName("SelectsOnInvoked");
                        userTypeInfo.AddMemberName("Icon");
                        userTypeInfo.AddMemberName("CompactPaneLength");
                        userTypeInfo.AddMemberName("HasUnrealizedChildren");
                        userTypeInfo.AddMemberName("InfoBadge");
                        userTypeInfo.AddMemberName("IsChildSelected");
                        userTypeInfo.AddMemberName("IsExpanded");
                        userTypeInfo.AddMemberName("MenuItems");
                        userTypeInfo.AddMemberName("MenuItemsSource");
                        type = userTypeInfo;                    
                    }
                    break;
                case 100: // Microsoft.UI.Xaml.Controls.NavigationViewItemBase
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                       userTypeInfo.StaticInitializer = StaticInitializer_100_NavigationViewItemBase;

                        userTypeInfo.AddMemberName("IsSelected");
                        type = userTypeInfo;                    
                    }
                    break;
                case 101: // Microsoft.UI.Xaml.Controls.InfoBadge
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_101_InfoBadge;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 102: // Microsoft.UI.Xaml.Controls.NavigationViewItemSeparator
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase"));
                        userTypeInfo.Activator = Activate_102_NavigationViewItemSeparator;
                        userTypeInfo.StaticInitializer = StaticInitializer_102_NavigationViewItemSeparator;
                        type = userTypeInfo;                    
                    }
                    break;
                case 103: // Microsoft.UI.Xaml.Controls.NavigationView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                        userTypeInfo.Activator = Activate_103_NavigationView;
                        userTypeInfo.StaticInitializer = StaticInitializer_103_NavigationView;

                        userTypeInfo.AddMemberName("FooterMenuItemsSource");
                        userTypeInfo.AddMemberName("IsBackButtonVisible");
                        userTypeInfo.AddMemberName("IsPaneVisible");
                        userTypeInfo.AddMemberName("IsSettingsVisible");
                        userTypeInfo.AddMemberName("IsTitleBarAutoPaddingEnabled");
                        userTypeInfo.AddMemberName("MenuItemTemplateSelector");
                        userTypeInfo.AddMemberName("MenuItemsSource");
                        userTypeInfo.AddMemberName("OpenPaneLength");
                        userTypeInfo.AddMemberName("PaneDisplayMode");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("AlwaysShowHeader");
                        userTypeInfo.AddMemberName("AutoSuggestBox");
                        userTypeInfo.AddMemberName("CompactModeThresholdWidth");
                        userTypeInfo.AddMemberName("CompactPaneLength");
                        userTypeInfo.AddMemberName("ContentOverlay");
                        userTypeInfo.AddMemberName("DisplayMode");
                        userTypeInfo.AddMemberName("ExpandedModeThresholdWidth");
                        userTypeInfo.AddMemberName("FooterMenuItems");
                        userTypeInfo.AddMemberName("HeaderTemplate");
                        userTypeInfo.AddMemberName("IsBackEnabled");
                        userTypeInfo.AddMemberName("IsPaneOpen");
                        userTypeInfo.AddMemberName("IsPaneToggleButtonVisible");
                        userTypeInfo.AddMemberName("MenuItemContainerStyle");
                        userTypeInfo.AddMemberName("MenuItemContainerStyleSelector");
                        userTypeInfo.AddMemberName("MenuItemTemplate");
                        userTypeInfo.AddMemberName("MenuItems");
                        userTypeInfo.AddMemberName("OverflowLabelMode");
                        userTypeInfo.AddMemberName("PaneCustomContent");
                        userTypeInfo.AddMemberName("PaneFooter");
                        userTypeInfo.AddMemberName("PaneHeader");
                        userTypeInfo.AddMemberName("PaneTitle");
                        userTypeInfo.AddMemberName("PaneToggleButtonStyle");
                        userTypeInfo.AddMemberName("SelectedItem");
                        userTypeInfo.AddMemberName("SelectionFollowsFocus");
                        userTypeInfo.AddMemberName("SettingsItem");
                        userTypeInfo.AddMemberName("ShoulderNavigationEnabled");
                        userTypeInfo.AddMemberName("TemplateSettings");
                        type = userTypeInfo;                    
                    }
                    break;
                case 104: // Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_104_NavigationViewBackButtonVisible;

                        userTypeInfo.AddEnumValue("Collapsed", Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Collapsed);
                        userTypeInfo.AddEnumValue("Visible", Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Visible);
                        userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Auto);
                        type = userTypeInfo;                    
                    }
                    break;
                case 105: // Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_105_NavigationViewPaneDisplayMode;

                        userTypeInfo.AddEnumValue("Auto", Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Auto);
                        userTypeInfo.AddEnumValue("Left", Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Left);
                        userTypeInfo.AddEnumValue("Top", Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Top);
                        userTypeInfo.AddEnumValue("LeftCompact", Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftCompact);
                        userTypeInfo.AddEnumValue("LeftMinimal", Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftMinimal);
                        type = userTypeInfo;                    
                    }
                    break;
                case 106:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 107: // Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_107_NavigationViewDisplayMode;

                        userTypeInfo.AddEnumValue("Minimal", Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Minimal);
                        userTypeInfo.AddEnumValue("Compact", Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Compact);
                        userTypeInfo.AddEnumValue("Expanded", Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Expanded);
                        type = userTypeInfo;                    
                    }
                    break;
                case 108:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 109: // Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_109_NavigationViewOverflowLabelMode;

                        userTypeInfo.AddEnumValue("MoreLabel", Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.MoreLabel);
                        userTypeInfo.AddEnumValue("NoLabel", Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.NoLabel);
                        type = userTypeInfo;                    
                    }
                    break;
                case 110: // Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_110_NavigationViewSelectionFollowsFocus;

                        userTypeInfo.AddEnumValue("Disabled", Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Disabled);
                        userTypeInfo.AddEnumValue("Enabled", Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Enabled);
                        type = userTypeInfo;                    
                    }
                    break;
                case 111: // Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_111_NavigationViewShoulderNavigationEnabled;

                        userTypeInfo.AddEnumValue("WhenSelectionFollowsFocus", Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.WhenSelectionFollowsFocus);
                        userTypeInfo.AddEnumValue("Always", Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Always);
                        userTypeInfo.AddEnumValue("Never", Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Never);
                        type = userTypeInfo;                    
                    }
                    break;
                case 112: // Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_112_NavigationViewTemplateSettings;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 113: // Microsoft.UI.Xaml.Controls.BreadcrumbBar
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_113_BreadcrumbBar;
                        userTypeInfo.StaticInitializer = StaticInitializer_113_BreadcrumbBar;

                        userTypeInfo.AddMemberName("ItemsSource");
                        userTypeInfo.AddMemberName("ItemTemplate");
                        type = userTypeInfo;                    
                    }
                    break;
                case 114: // GarvoMex.Converters.MainMenuAuxiliaryControlsContentTemplateConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_114_MainMenuAuxiliaryControlsContentTemplateConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_114_MainMenuAuxiliaryControlsContentTemplateConverter;

                        userTypeInfo.AddMemberName("DefaultTemplate");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 115: // GarvoMex.Views.MainMenuPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_115_MainMenuPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_115_MainMenuPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 116: // Microsoft.UI.Xaml.Media.MicaBackdrop
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                        userTypeInfo.Activator = Activate_116_MicaBackdrop;
                        userTypeInfo.StaticInitializer = StaticInitializer_116_MicaBackdrop;

                        userTypeInfo.AddMemberName("Kind");
                        type = userTypeInfo;                    
                    }
                    break;
                case 117:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 118: // Microsoft.UI.Composition.SystemBackdrops.MicaKind
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_118_MicaKind;

                        userTypeInfo.AddEnumValue("Base", Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base);
                        userTypeInfo.AddEnumValue("BaseAlt", Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt);
                        type = userTypeInfo;                    
                    }
                    break;
                case 119: // GarvoMex.Views.TitleBarView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_119_TitleBarView;
                        userTypeInfo.StaticInitializer = StaticInitializer_119_TitleBarView;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 120: // Microsoft.UI.Xaml.Controls.ProgressRing
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_120_ProgressRing;
                        userTypeInfo.StaticInitializer = StaticInitializer_120_ProgressRing;

                        userTypeInfo.AddMemberName("IsActive");
                        userTypeInfo.AddMemberName("IsIndeterminate");
                        userTypeInfo.AddMemberName("Maximum");
                        userTypeInfo.AddMemberName("Minimum");
                        userTypeInfo.AddMemberName("TemplateSettings");
                        userTypeInfo.AddMemberName("Value");
                        type = userTypeInfo;                    
                    }
                    break;
                case 121: // Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_121_ProgressRingTemplateSettings;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 122: // GarvoMex.Views.MainWindow
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                        userTypeInfo.Activator = Activate_122_MainWindow;
                        userTypeInfo.StaticInitializer = StaticInitializer_122_MainWindow;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 123:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 124: // GarvoMex.Views.PostActionView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_124_PostActionView;
                        userTypeInfo.StaticInitializer = StaticInitializer_124_PostActionView;

                        userTypeInfo.AddMemberName("ActionVerb");
                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderIcon");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 125: // GarvoMex.Views.PostActionsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_125_PostActionsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_125_PostActionsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 126: // StringFormatConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_126_StringFormatConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_126_StringFormatConverter;
                        type = userTypeInfo;                    
                    }
                    break;
                case 127: // GarvoMex.Views.PreActionView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_127_PreActionView;
                        userTypeInfo.StaticInitializer = StaticInitializer_127_PreActionView;

                        userTypeInfo.AddMemberName("ActionVerb");
                        userTypeInfo.AddMemberName("Description");
                        userTypeInfo.AddMemberName("Header");
                        userTypeInfo.AddMemberName("HeaderIcon");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 128: // GarvoMex.Views.PreActionsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_128_PreActionsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_128_PreActionsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 129: // GarvoMex.Converters.AllowDeferVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_129_AllowDeferVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_129_AllowDeferVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 130: // GarvoMex.Converters.ProcessesToCloseVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_130_ProcessesToCloseVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_130_ProcessesToCloseVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 131: // EnumToDisplayNameConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_131_EnumToDisplayNameConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_131_EnumToDisplayNameConverter;
                        type = userTypeInfo;                    
                    }
                    break;
                case 132: // Microsoft.UI.Xaml.Controls.ProgressBar
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                        userTypeInfo.Activator = Activate_132_ProgressBar;
                        userTypeInfo.StaticInitializer = StaticInitializer_132_ProgressBar;

                        userTypeInfo.AddMemberName("IsIndeterminate");
                        userTypeInfo.AddMemberName("ShowError");
                        userTypeInfo.AddMemberName("ShowPaused");
                        userTypeInfo.AddMemberName("TemplateSettings");
                        type = userTypeInfo;                    
                    }
                    break;
                case 133:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 134: // Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_134_ProgressBarTemplateSettings;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 135: // GarvoMex.Controls.ProgressDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_135_ProgressDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_135_ProgressDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 136: // GarvoMex.Views.ScriptEditorPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_136_ScriptEditorPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_136_ScriptEditorPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 137: // GarvoMex.Views.WebView2RequiredDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_137_WebView2RequiredDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_137_WebView2RequiredDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 138: // GarvoMex.Views.SnippetsView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_138_SnippetsView;
                        userTypeInfo.StaticInitializer = StaticInitializer_138_SnippetsView;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 139: // GarvoMex.Views.BuiltInSnippetsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_139_BuiltInSnippetsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_139_BuiltInSnippetsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 140: // GarvoMex.Views.EditSnippetDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_140_EditSnippetDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_140_EditSnippetDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 141: // CopyButton
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Button"));
                        userTypeInfo.Activator = Activate_141_CopyButton;
                        userTypeInfo.StaticInitializer = StaticInitializer_141_CopyButton;
                        type = userTypeInfo;                    
                    }
                    break;
                case 142: // GarvoMex.Views.FirewallRuleQuickActionPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_142_FirewallRuleQuickActionPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_142_FirewallRuleQuickActionPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 143: // GarvoMex.Views.QuickActionsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_143_QuickActionsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_143_QuickActionsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 144: // GarvoMex.Views.SetADTRegistryKeyQuickActionPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_144_SetADTRegistryKeyQuickActionPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_144_SetADTRegistryKeyQuickActionPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 145: // Microsoft.UI.Xaml.Controls.ItemsRepeater
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                        userTypeInfo.Activator = Activate_145_ItemsRepeater;
                        userTypeInfo.StaticInitializer = StaticInitializer_145_ItemsRepeater;

                        userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                        userTypeInfo.AddMemberName("ItemTemplate");
                        userTypeInfo.AddMemberName("Background");
                        userTypeInfo.AddMemberName("HorizontalCacheLength");
                        userTypeInfo.AddMemberName("ItemTransitionProvider");
                        userTypeInfo.AddMemberName("ItemsSource");
                        userTypeInfo.AddMemberName("ItemsSourceView");
                        userTypeInfo.AddMemberName("Layout");
                        userTypeInfo.AddMemberName("VerticalCacheLength");
                        type = userTypeInfo;                    
                    }
                    break;
                case 146:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 147: // Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_147_ItemCollectionTransitionProvider;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 148: // Microsoft.UI.Xaml.Controls.ItemsSourceView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_148_ItemsSourceView;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 149: // Microsoft.UI.Xaml.Controls.Layout
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_149_Layout;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 150: // Microsoft.UI.Xaml.Controls.SelectorBar
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_150_SelectorBar;
                        userTypeInfo.StaticInitializer = StaticInitializer_150_SelectorBar;

                        userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.SelectorBar.Items");
                        userTypeInfo.AddMemberName("Items");
                        userTypeInfo.AddMemberName("SelectedItem");
                        type = userTypeInfo;                    
                    }
                    break;
                case 151: // System.Collections.Generic.IList<Microsoft.UI.Xaml.Controls.SelectorBarItem>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_151_IList;
                        userTypeInfo.CollectionAdd = VectorAdd_151_IList;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
                case 152: // Microsoft.UI.Xaml.Controls.SelectorBarItem
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemContainer"));
                        userTypeInfo.Activator = Activate_152_SelectorBarItem;
                        userTypeInfo.StaticInitializer = StaticInitializer_152_SelectorBarItem;

                        userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                        userTypeInfo.AddMemberName("Text");
                        userTypeInfo.AddMemberName("Icon");
                        type = userTypeInfo;                    
                    }
                    break;
                case 153: // Microsoft.UI.Xaml.Controls.ItemContainer
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_153_ItemContainer;
                        userTypeInfo.StaticInitializer = StaticInitializer_153_ItemContainer;

                        userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                        userTypeInfo.AddMemberName("Child");
                        userTypeInfo.AddMemberName("IsSelected");
                        type = userTypeInfo;                    
                    }
                    break;
                case 154: // GarvoMex.Behaviors.SelectorBarSelectedIndexBehavior
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.Controls.SelectorBar>"));
                        userTypeInfo.Activator = Activate_154_SelectorBarSelectedIndexBehavior;
                        userTypeInfo.StaticInitializer = StaticInitializer_154_SelectorBarSelectedIndexBehavior;

                        userTypeInfo.AddMemberName("SelectedIndex");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 155: // Microsoft.Xaml.Interactivity.Behavior<Microsoft.UI.Xaml.Controls.SelectorBar>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                        userTypeInfo.StaticInitializer = StaticInitializer_155_Behavior;

                        userTypeInfo.AddMemberName("AssociatedObject");
                        type = userTypeInfo;                    
                    }
                    break;
                case 156: // GarvoMex.Views.ScriptExplorerWindow
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                        userTypeInfo.Activator = Activate_156_ScriptExplorerWindow;
                        userTypeInfo.StaticInitializer = StaticInitializer_156_ScriptExplorerWindow;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 157: // GarvoMex.Converters.VisibilityBaseOnCollectionSizeConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_157_VisibilityBaseOnCollectionSizeConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_157_VisibilityBaseOnCollectionSizeConverter;

                        userTypeInfo.AddMemberName("MaxSize");
                        userTypeInfo.AddMemberName("MinSize");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 158: // GarvoMex.Views.UserSnippetsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_158_UserSnippetsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_158_UserSnippetsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 159: // GarvoMex.Views.AboutAppView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_159_AboutAppView;
                        userTypeInfo.StaticInitializer = StaticInitializer_159_AboutAppView;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 160: // GarvoMex.Views.ActivateLicenseDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_160_ActivateLicenseDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_160_ActivateLicenseDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 161: // GarvoMex.Views.EditRegistryKeyDetectionMethodDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_161_EditRegistryKeyDetectionMethodDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_161_EditRegistryKeyDetectionMethodDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 162: // DetectionMethodVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_162_DetectionMethodVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_162_DetectionMethodVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 163: // GarvoMex.Views.SettingsPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_163_SettingsPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_163_SettingsPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 164: // Microsoft.UI.Xaml.Controls.SplitButton
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                        userTypeInfo.Activator = Activate_164_SplitButton;
                        userTypeInfo.StaticInitializer = StaticInitializer_164_SplitButton;

                        userTypeInfo.AddMemberName("Command");
                        userTypeInfo.AddMemberName("Flyout");
                        userTypeInfo.AddMemberName("CommandParameter");
                        type = userTypeInfo;                    
                    }
                    break;
                case 165: // GarvoMex.Views.StartupPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_165_StartupPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_165_StartupPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 166: // Microsoft.UI.Xaml.Controls.InfoBar
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                        userTypeInfo.Activator = Activate_166_InfoBar;
                        userTypeInfo.StaticInitializer = StaticInitializer_166_InfoBar;

                        userTypeInfo.SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                        userTypeInfo.AddMemberName("Content");
                        userTypeInfo.AddMemberName("IsClosable");
                        userTypeInfo.AddMemberName("IsOpen");
                        userTypeInfo.AddMemberName("Message");
                        userTypeInfo.AddMemberName("Severity");
                        userTypeInfo.AddMemberName("ActionButton");
                        userTypeInfo.AddMemberName("CloseButtonCommand");
                        userTypeInfo.AddMemberName("CloseButtonCommandParameter");
                        userTypeInfo.AddMemberName("CloseButtonStyle");
                        userTypeInfo.AddMemberName("ContentTemplate");
                        userTypeInfo.AddMemberName("IconSource");
                        userTypeInfo.AddMemberName("IsIconVisible");
                        userTypeInfo.AddMemberName("TemplateSettings");
                        userTypeInfo.AddMemberName("Title");
                        type = userTypeInfo;                    
                    }
                    break;
                case 167: // Microsoft.UI.Xaml.Controls.InfoBarSeverity
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_167_InfoBarSeverity;

                        userTypeInfo.AddEnumValue("Informational", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                        userTypeInfo.AddEnumValue("Success", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                        userTypeInfo.AddEnumValue("Warning", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                        userTypeInfo.AddEnumValue("Error", Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                        type = userTypeInfo;                    
                    }
                    break;
                case 168:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 169: // Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));                        
                        userTypeInfo.StaticInitializer = StaticInitializer_169_InfoBarTemplateSettings;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 170: // GarvoMex.Views.TemplatePage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_170_TemplatePage;
                        userTypeInfo.StaticInitializer = StaticInitializer_170_TemplatePage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 171: // Microsoft.Xaml.Interactivity.DataTriggerBehavior
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                        userTypeInfo.Activator = Activate_171_DataTriggerBehavior;
                        userTypeInfo.StaticInitializer = StaticInitializer_171_DataTriggerBehavior;

                        userTypeInfo.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                        userTypeInfo.AddMemberName("Binding");
                        userTypeInfo.AddMemberName("Value");
                        userTypeInfo.AddMemberName("ComparisonCondition");
                        type = userTypeInfo;                    
                    }
                    break;
                case 172: // Microsoft.Xaml.Interactivity.Trigger
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                        userTypeInfo.StaticInitializer = StaticInitializer_172_Trigger;

                        userTypeInfo.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                        userTypeInfo.AddMemberName("Actions");
                        type = userTypeInfo;                    
                    }
                    break;
                case 173: // Microsoft.Xaml.Interactivity.ActionCollection
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                        userTypeInfo.StaticInitializer = StaticInitializer_173_ActionCollection;
                        userTypeInfo.CollectionAdd = VectorAdd_173_ActionCollection;                        
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;                    
                    }
                    break;
                case 174: // Microsoft.Xaml.Interactivity.ComparisonConditionType
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                        userTypeInfo.StaticInitializer = StaticInitializer_174_ComparisonConditionType;

                        userTypeInfo.AddEnumValue("Equal", Microsoft.Xaml.Interactivity.ComparisonConditionType.Equal);
                        userTypeInfo.AddEnumValue("NotEqual", Microsoft.Xaml.Interactivity.ComparisonConditionType.NotEqual);
                        userTypeInfo.AddEnumValue("LessThan", Microsoft.Xaml.Interactivity.ComparisonConditionType.LessThan);
                        userTypeInfo.AddEnumValue("LessThanOrEqual", Microsoft.Xaml.Interactivity.ComparisonConditionType.LessThanOrEqual);
                        userTypeInfo.AddEnumValue("GreaterThan", Microsoft.Xaml.Interactivity.ComparisonConditionType.GreaterThan);
                        userTypeInfo.AddEnumValue("GreaterThanOrEqual", Microsoft.Xaml.Interactivity.ComparisonConditionType.GreaterThanOrEqual);
                        type = userTypeInfo;                    
                    }
                    break;
                case 175: // Microsoft.Xaml.Interactivity.ChangePropertyAction
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.Activator = Activate_175_ChangePropertyAction;
                        userTypeInfo.StaticInitializer = StaticInitializer_175_ChangePropertyAction;

                        userTypeInfo.AddMemberName("PropertyName");
                        userTypeInfo.AddMemberName("Value");
                        userTypeInfo.AddMemberName("TargetObject");
                        type = userTypeInfo;                    
                    }
                    break;
                case 176:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 177: // GarvoMex.Views.TemplatesPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_177_TemplatesPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_177_TemplatesPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 178: // Microsoft.Xaml.Interactivity.EventTriggerBehavior
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                        userTypeInfo.Activator = Activate_178_EventTriggerBehavior;
                        userTypeInfo.StaticInitializer = StaticInitializer_178_EventTriggerBehavior;

                        userTypeInfo.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                        userTypeInfo.AddMemberName("EventName");
                        userTypeInfo.AddMemberName("SourceObject");
                        type = userTypeInfo;                    
                    }
                    break;
                case 179: // Microsoft.Xaml.Interactivity.InvokeCommandAction
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.Activator = Activate_179_InvokeCommandAction;
                        userTypeInfo.StaticInitializer = StaticInitializer_179_InvokeCommandAction;

                        userTypeInfo.AddMemberName("Command");
                        userTypeInfo.AddMemberName("CommandParameter");
                        userTypeInfo.AddMemberName("InputConverter");
                        userTypeInfo.AddMemberName("InputConverterParameter");
                        userTypeInfo.AddMemberName("InputConverterLanguage");
                        type = userTypeInfo;                    
                    }
                    break;
                case 180:
                    {
                    XamlSystemBaseType userTypeInfo = new XamlSystemBaseType(typeName, userType);                    
                    type = userTypeInfo;                    
                    }
                    break;
                case 181: // GarvoMex.Views.RemoveExeUsingCommandLineView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_181_RemoveExeUsingCommandLineView;
                        userTypeInfo.StaticInitializer = StaticInitializer_181_RemoveExeUsingCommandLineView;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 182: // GarvoMex.Views.RemoveMsiUsingProductCodeView
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_182_RemoveMsiUsingProductCodeView;
                        userTypeInfo.StaticInitializer = StaticInitializer_182_RemoveMsiUsingProductCodeView;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 183: // GarvoMex.Views.RemoveMsiUsingProductNameFilterDialog
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_183_RemoveMsiUsingProductNameFilterDialog;
                        userTypeInfo.StaticInitializer = StaticInitializer_183_RemoveMsiUsingProductNameFilterDialog;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 184: // GarvoMex.Converters.SettingsCardErrorIconBackgroundConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_184_SettingsCardErrorIconBackgroundConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_184_SettingsCardErrorIconBackgroundConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 185: // GarvoMex.Views.RemoveMsiUsingProductNameFiltersViewV3
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_185_RemoveMsiUsingProductNameFiltersViewV3;
                        userTypeInfo.StaticInitializer = StaticInitializer_185_RemoveMsiUsingProductNameFiltersViewV3;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 186: // GarvoMex.Converters.FiltersEditorModeAsSimpleVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_186_FiltersEditorModeAsSimpleVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_186_FiltersEditorModeAsSimpleVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 187: // GarvoMex.Converters.FiltersEditorModeAsAdvancedVisibilityConverter
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                        userTypeInfo.Activator = Activate_187_FiltersEditorModeAsAdvancedVisibilityConverter;
                        userTypeInfo.StaticInitializer = StaticInitializer_187_FiltersEditorModeAsAdvancedVisibilityConverter;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 188: // GarvoMex.Views.RemoveMsiUsingProductNameFiltersViewV4
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_188_RemoveMsiUsingProductNameFiltersViewV4;
                        userTypeInfo.StaticInitializer = StaticInitializer_188_RemoveMsiUsingProductNameFiltersViewV4;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 189: // GarvoMex.Views.RemoveMsiUsingProductNameViewV3
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_189_RemoveMsiUsingProductNameViewV3;
                        userTypeInfo.StaticInitializer = StaticInitializer_189_RemoveMsiUsingProductNameViewV3;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 190: // GarvoMex.Views.RemoveMsiUsingProductNameViewV4
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                        userTypeInfo.Activator = Activate_190_RemoveMsiUsingProductNameViewV4;
                        userTypeInfo.StaticInitializer = StaticInitializer_190_RemoveMsiUsingProductNameViewV4;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 191: // GarvoMex.Selectors.UpgradeActionContentTemplateSelector
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                        userTypeInfo.Activator = Activate_191_UpgradeActionContentTemplateSelector;
                        userTypeInfo.StaticInitializer = StaticInitializer_191_UpgradeActionContentTemplateSelector;

                        userTypeInfo.AddMemberName("RemoveMsiUsingProductCodeTemplate");
                        userTypeInfo.AddMemberName("RemoveExeUsingCommandLineTemplate");
                        userTypeInfo.AddMemberName("RemoveMsiUsingProductNameTemplateV3");
                        userTypeInfo.AddMemberName("RemoveMsiUsingProductNameTemplateV4");
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 192: // GarvoMex.Views.UpgradeActionPage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_192_UpgradeActionPage;
                        userTypeInfo.StaticInitializer = StaticInitializer_192_UpgradeActionPage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 193: // GarvoMex.Views.UpgradePage
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                        userTypeInfo.Activator = Activate_193_UpgradePage;
                        userTypeInfo.StaticInitializer = StaticInitializer_193_UpgradePage;
                        userTypeInfo.SetIsLocalType();
                        type = userTypeInfo;                    
                    }
                    break;
                case 194: // Microsoft.UI.Xaml.Controls.TreeViewNode
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                        userTypeInfo.Activator = Activate_194_TreeViewNode;
                        userTypeInfo.StaticInitializer = StaticInitializer_194_TreeViewNode;

                        userTypeInfo.AddMemberName("Children");
                        userTypeInfo.AddMemberName("Content");
                        userTypeInfo.AddMemberName("Depth");
                        userTypeInfo.AddMemberName("HasChildren");
                        userTypeInfo.AddMemberName("HasUnrealizedChildren");
                        userTypeInfo.AddMemberName("IsExpanded");
                        userTypeInfo.AddMemberName("Parent");
                        userTypeInfo.SetIsBindable();
                        type = userTypeInfo;                    
                    }
                    break;
                case 195: // System.Collections.Generic.IList<Microsoft.UI.Xaml.Controls.TreeViewNode>
                    {
                        XamlUserType userTypeInfo = new XamlUserType(this, typeName, userType, null);  // Is return type stub = True
                        userTypeInfo.StaticInitializer = StaticInitializer_195_IList;
                        userTypeInfo.CollectionAdd = VectorAdd_195_IList;
                        userTypeInfo.SetIsReturnTypeStub();
                        type = userTypeInfo;
                    }
                    break;
            }
            return type;
        }
    }
}

#pragma warning restore 1591
