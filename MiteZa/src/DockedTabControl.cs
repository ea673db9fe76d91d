using System.Drawing;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SkiaSharp;

#pragma warning disable CS8625


/// <summary> Inherits the base Tab Control to allow adding images to tabs and keeps a list of the hosted controls so that tabs can be accessed programmatically. </summary>
public sealed class DockedTabControl : TabControl, IScene , IItemContainer , INamedObject
{
    /// <summary>
    /// Each instance gets a unique random name and an empty panel list.
    /// </summary>
    public DockedTabControl()
    {
        SetName( Guid.NewGuid().ToString() );
        SetStateCode( 1 );
        Height = 330;
        SetChildren( [] );
        AutoSize = true;
        Dock = DockStyle.Fill;
    }

    [SpecialName]
    public void AddSceneChanged( EventHandler a ) => SelectedIndexChanged += a;

    [SpecialName]
    public void RemoveSceneChanged( EventHandler a ) => SelectedIndexChanged -= a;



    private ImageList _imageList;

    public string GetSceneName() => SelectedIndex != -1 ? TabPages[SelectedIndex].Name : null;

    public void SetSceneName( string value )
    {
        int index = TabPages.IndexOfKey( value );
        if ( index != -1 )
            SelectedIndex = index;
    }

    private List< INamedObject > _panels;

    public List< INamedObject > GetChildren() => _panels;

    public void SetChildren( List< INamedObject > value ) => _panels = value;


    /// <summary> remove TabPage with the specified Key. </summary>
    public void RemoveObject( string tpName )
    {
        if ( TabPages.IndexOfKey( tpName ) != -1 )
            TabPages.RemoveByKey( tpName );
    }


    /// <summary>
    ///     Disposes the controls of the tab page with the specified key and removes them from the control list.
    /// </summary>
    public void ClearObjects( string key )
    {
        if ( TabPages.IndexOfKey( key ) == -1 )
            return;

        // Checked again after the key test because the indexer can return null.
        if ( TabPages[key] is not { } page )
            return;

        // Copied to an array first because disposing a control removes it from the collection
        // during the loop.
        foreach ( Control control in page.Controls.Cast< Control >().ToArray() )
        {
            control.Dispose();
            GetChildren().Remove( (INamedObject)control );
        }

        page.Controls.Clear();
    }


    /// <summary> add a page together with a control item to be placed on it. </summary>
    public void AddLinkedObject( string keyIfExist, string name,
                INamedObject c,
                bool scls = true, SKBitmap image = default )
    {
        AddImage( keyIfExist, name, image );
        AddObject( c, keyIfExist,
            scls );
    }


    /// <summary> Adds <paramref name="control" /> to <paramref name="tabGroupName" />. </summary>
    public void AddObject( INamedObject control,
                string tabGroupName,
                bool scls = true )
    {
        // The page must already exist; add it with AddImage first.
        if ( !TabPages.ContainsKey( tabGroupName ) )
            throw new KeyNotFoundException();

        if ( control is ColumnPanel panel )
        {
            panel.Dock = DockStyle.Fill;
            if ( scls ) panel.AddBlankCells();
        }

        ( (Control)TabPages[tabGroupName] ).Controls.Add( (Control)control );
        GetChildren().Add( control );
    }

    /// <summary> Adds a page to be populated with <see cref="AddObject(INamedObject,string,bool)" />.</summary>
    /// <param name="key"> key the page can be found by. </param>
    /// <param name="text"> name of Tab page that will be shown. </param>
    /// <param name="image"> optional image shown on the tab. </param>
    public void AddImage( string key, string text,
                SKBitmap image = default )
    {
        // Page key and shown text are separate; lookups use the key.
        var tabPage = new TabPage( text );
        ( (Control)tabPage ).Padding = new Padding( 6 );
        ( (Control)tabPage ).Name = key;

        ( (Control)tabPage ).BackColor = Color.White;
        TabPages.Add( tabPage );

        UpdateTabPage( key, text, image );
    }


    /// <summary> apply text and image to a specified tab page. </summary>
    public void UpdateTabPage( string key,
                    string name,
                    SKBitmap image = default )
    {
        if ( TabPages.IndexOfKey( key ) == -1 )
            return;

        if ( TabPages[key] is not { } page )
            return;

        page.Text = name;

        if ( image != null )
        {
            // The image list is created lazily on the first image and attached to the control.
            if ( _imageList == null )
            {
                _imageList = new ImageList();

                ImageList = _imageList;
            }

            // The new image's index is the count before adding it.
            page.ImageIndex = ImageList.Images.Count;
            ImageList.Images.Add( BitmapExtensions.SkBitmapToBitmap( image ) );
        }
    }

    /// <summary> apply text and image to the page with the specified key, adding the page if there is none yet. </summary>
    public void AddSection( string key, string name, SKBitmap image )
    {
        if ( TabPages.IndexOfKey( key ) == -1 )
            AddImage( key, name, image );
        else
            UpdateTabPage( key, name, image );
    }

    public int GetWidth() => Width;

    #region ///////implementing acx

    public string GetName() => Name;

    public void SetName( string value ) => Name = value;

    private string _note;

    public string GetNote() => _note;

    public void SetNote( string value ) => _note = value;

    /// <summary>
    /// These interface members map to unrelated control properties: visibility to Enabled, order to
    /// Height, depth to Width, locked to Visible, parent and group ids to location Y and X.
    /// </summary>
    public bool GetIsVisible() => Enabled;

    public void SetIsVisible( bool value ) => Enabled = value;

    public int GetOrder() => Height;

    public void SetOrder( int value ) => Height = value;

    public int GetDepth() => Width;

    public void SetDepth( int value ) => Width = value;

    public bool GetIsLocked() => Visible;

    public void SetIsLocked( bool value ) => Visible = value;

    public int GetParentId() => Location.Y;

    public void SetParentId( int value ) => Location = new Point( Location.X, value );

    public int GetGroupId() => Location.X;

    public void SetGroupId( int value ) => Location = new Point( value, Location.Y );

    private int _stateCode;

    public int GetStateCode() => _stateCode;

    public void SetStateCode( int value ) => _stateCode = value;

    public object GetTag() => Tag;

    public void SetTag( object value ) => Tag = value;

    private int _kind;

    public int GetKind() => _kind;

    public void SetKind( int value ) => _kind = value;

    #endregion
}
