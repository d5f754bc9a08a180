namespace OrbiterApp.Controls
{
    /// <summary>
    /// Directions scroll bars may show in; None is 0, the default.
    /// </summary>
    public enum ScrollBarStyle
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    /// <summary>
    /// Accessory shown at a cell's trailing edge; None is the default value.
    /// </summary>
    public enum AccessoryStyle
    {
        None,
        Check,
        Switch,
        Disclosure
    }

    /// <summary>
    /// Chooses the kind of input control an editor cell shows.
    /// </summary>
    public enum EditorType
    {
        TextEditor,
        EmailEditor,
        DatePicker
    }

    public enum TextBorderStyle
    {
        None,
        Default,
        WithBorder
    }

    //Platform choice is useful in XAML when you want to specify a value to a property only on a specific platform
    public enum PlatformChoice
    {
        All,
        iOS,
        Android
    }

    /// <summary>
    /// iOS cell layouts; Value1 is the default.
    /// </summary>
    public enum IosCellStyle
    {
        Value1,
        Subtitle
    }

    /// <summary>
    /// None, the default, shows no panel.
    /// </summary>
    public enum PanelType
    {
        None,
        InfoPanel,
        ErrorPanel
    }

}
