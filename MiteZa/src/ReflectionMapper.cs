using System;
using System.Collections.Generic;
using System.Linq;

using MiteZa.code;

internal sealed partial class ReflectionMapper
{
    /// <summary>
    /// Retrieve an enumerated members description
    /// </summary>
    /// <param name="en">Enumerated value</param>
    /// <returns>Returns an ImageItem2 that contains the userfriendly string from the description attribute to show at various locations.</returns>
    public static ImageItem2 GetEnumInfo( Enum en )
    {
        string  enumName;
        var     type    = en.GetType();
        string  name    = en.ToString();

        enumName = name;

        // Flag combinations and undefined values have no single field of that name, so they get
        // the pooled fallback label.
        var memInfo = type.GetField( enumName );
        if( memInfo == null )
        {
            var result = new ImageItem2();
            result.SetLabel( StringPool.GetString( 313608194 ) );

            return result;
        }

        // Only the first LocalizedDescriptionAttribute is used. Without one, the raw member name
        // becomes the label.
        var attribs = memInfo.GetCustomAttributes( false ).OfType<LocalizedDescriptionAttribute>().FirstOrDefault();
        if( attribs == null )
        {
            var result = new ImageItem2();
            result.SetLabel( enumName );

            return result;
        }
        else
        {
            var result = new ImageItem2();
            result.SetLabel( attribs.Description );
            result.SetCaption( attribs.resourceName );

            // A thumbnail is set only when the attribute names a resource type.
            if( attribs.resourceType != null )
            {
                result.Thumbnail = IconCache.GetIcon( attribs.resourceType, null );
            }

            return result;
        }
    }

    /// <summary>
    /// Retrieve all members description and options
    /// </summary>
    /// <param name="type">Enumerated type</param>
    /// <returns>Returns a collection of ImageItem2 objects, one for each value of the provided Enum type</returns>
    public static List<ImageItem2> GetEnumInfos( Type type )
    {
        var                     result        = new List<ImageItem2>(); 
        // Enum.GetValues orders members by the unsigned magnitude of their values, not by
        // declaration order.
        var                     enumTypeValues = Enum.GetValues( type );

        foreach( Enum enumVal in enumTypeValues )
        {
            string enumName = Enum.GetName( type, enumVal );
            // A null or empty name still adds an entry, so the list keeps exactly one item per
            // value.
            if( string.IsNullOrEmpty( enumName ) )
            {
                var empty = new ImageItem2();
                empty.SetLabel( StringPool.GetString( 313608417 ) );
                result.Add( empty );
                continue;
            }

            var memInfo     = type.GetField( enumName );
            if( memInfo == null )
            {
                var missing = new ImageItem2();
                missing.SetLabel( StringPool.GetString( 313608194 ) );
                result.Add( missing );
                continue;
            }

            var attribs     = memInfo.GetCustomAttributes(false).OfType<LocalizedDescriptionAttribute>().FirstOrDefault();
            if (attribs == null)
            {
                var plain = new ImageItem2();
                plain.SetLabel( enumName );
                result.Add( plain );
                continue;
            }
            else
            {
				var ce = new ImageItem2();
				ce.SetLabel( attribs.Description );
				ce.SetCaption( attribs.resourceName );

				if( attribs.resourceType != null )
                    ce.Thumbnail = IconCache.GetIcon( attribs.resourceType, null );

                result.Add( ce );
            }
        }
        return result;
    }


    /// <summary>
    /// Create list items that contain all the value/descriptions for the associated Enum type.
    /// </summary>
    /// <param name="type">Enumerated type</param>
    public static List<ImageListItem> GetEnumOptions( Type type )
    {
        var attribs = GetEnumInfos( type );
        var opts    = new List<ImageListItem>();

        int i = 0;
        foreach( var ans in attribs )
        {
            // The option value is the item's position, not the enum's numeric value. For example,
            // members with values 0 and 5 become options "0" and "1".
            opts.Add( new ImageListItem( ans.GetLabel(), i.ToString(), ans.Thumbnail ) );
            ++i;
        }

        return opts;
    }

    public static List<ImageListItem> ToOptions( List<string> strValues )
    {
        var opts    = new List<ImageListItem>();

        int i = 0;
        foreach( var ans in strValues )
        {
            // As above, each option's value is the string's index in the list.
            opts.Add( new ImageListItem( ans, i.ToString() ) );
            ++i;
        }

        return opts;
    }

    public static Label2 BuildLayout( List<SettingsPropertyAttribute> properties, SettingsFormat format, FSettings settings )
    {
        var group = AppBootstrap.ControlFactory.CreateGroup( Localizer.Localize( format.ToString() ), null );
        var grid  = AppBootstrap.ControlFactory.CreateGrid( null );
        // Relative column widths of 60, 20 and 20 for the setting rows.
        grid.AddColumns( new float[] { 60f, 20f, 20f } );

        // Only settings whose Scope equals the requested format get a row.
        foreach( var property in properties.Where( x => x.Scope.Equals( format ) ) )
        {
            AddSettingRow( property, grid, settings );
        }

        group.AddChild( grid );
        return group;
    }

    /// <summary>
    /// Adds one row for a setting, with the control its attribute kind calls for, filled from the
    /// current settings: a two-way choice for a NamedEntry (its name for true, Label2 for false), a
    /// number box with the attribute's range, step, decimals and unit for a FloatRangeAttribute, a
    /// list of the enum's members for a TypedOptionSetting, a text box for a TitledJob (its title
    /// when the value is empty), a colour picker for a colour and a check box for a flag. Labels and tooltips are the attribute's
    /// resource keys. ValueProvider reads the control back in the property's own type, and the row
    /// takes part in the change check from then on.
    /// </summary>
    public static void AddSettingRow( SettingsPropertyAttribute property, GridLayout grid, FSettings settings )
    {
        object value   = property.ReadValue( settings );
        string label   = Localizer.Localize( property.Label );
        string tooltip = Localizer.Localize( property.Tooltip );

        if( property is NamedEntry choice )
        {
            var options = AppBootstrap.ControlFactory.CreateComboItem( property.PropertyName, new List<string> { Localizer.Localize( choice.Name ), Localizer.Localize( choice.Label2 ) }, null );
            options.SetSelectedIndex( (bool)value ? 0 : 1 );
            property.ValueProvider = () => options.GetSelectedIndex() == 0;
            grid.AddRow( tooltip, options );
        }
        else if( property is FloatRangeAttribute range )
        {
            var input = AppBootstrap.ControlFactory.CreateBoxItem( property.PropertyName, Convert.ToSingle( value ), (float)range.MinValue, (float)range.MaxValue, (float)range.Step, range.Unit, tooltip );
            input.SetDecimals( range.Decimals );
            property.ValueProvider = () => Convert.ChangeType( input.GetValue(), property.ValueType );
            grid.AddRow( label, input );
        }
        else if( property is TypedOptionSetting && property.ValueType.IsEnum )
        {
            var members = Enum.GetValues( property.ValueType );
            var options = AppBootstrap.ControlFactory.CreateComboItem( property.PropertyName, GetEnumInfos( property.ValueType ).Select( x => x.GetLabel() ).ToList(), null );
            options.SetSelectedIndex( Array.IndexOf( members, value ) );
            property.ValueProvider = () => members.GetValue( Math.Max( 0, options.GetSelectedIndex() ) );
            grid.AddRow( label, options );
        }
        else if( property.ValueType == typeof( string ) )
        {
            string text = (string)value;
            if( string.IsNullOrEmpty( text ) && property is TitledJob job )
                text = job.Title;
            var box = AppBootstrap.ControlFactory.CreateTextItem( property.PropertyName, text ?? string.Empty );
            property.ValueProvider = () => box.GetText();
            grid.AddRow( label, box );
        }
        else if( property.ValueType == typeof( SkiaSharp.SKColor ) )
        {
            var color = AppBootstrap.ControlFactory.CreateColorItem( property.PropertyName, (SkiaSharp.SKColor)value, true );
            property.ValueProvider = () => color.GetColor();
            grid.AddRow( label, color );
        }
        else
        {
            var check = AppBootstrap.ControlFactory.CreatePreviewItem( property.PropertyName, label, (bool)value, tooltip );
            property.ValueProvider = () => check.GetIsSelected();
            grid.AddRow( check );
        }

        property.IsEnabled = true;
    }

    public static void ReadParameters( object source, Document document )
    {
        var props = source.GetType().GetProperties();
        foreach( var item in document.GetItems() )
        {
            // Items are matched to public properties by exact, case-sensitive name. Items with no
            // matching property are skipped.
            var prop = props.FirstOrDefault( x => x.Name.Equals( item.GetName() ) );
            if( prop == null )
                continue;

            item.SetTag2( prop.GetValue( source ) );
        }
    }

    public static void WriteParameters( object target, Document document )
    {
        var props = target.GetType().GetProperties();
        foreach( var item in document.GetItems() )
        {
            var prop = props.FirstOrDefault( x => x.Name.Equals( item.GetName() ) );
            if( prop == null )
                continue;

            // PropertyInfo.SetValue throws when the stored value's type does not fit the property
            // or the property has no setter.
            prop.SetValue( target, item.GetTag2() );
        }
    }
}
