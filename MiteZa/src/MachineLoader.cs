/*
 * Loads a Machine from an XML file. The first two lines are read, and if they contain a marker
 * string the method reports failure with a message and returns null. Otherwise the file is
 * reopened and deserialized with XmlSerializer.
 */
using System.Xml.Serialization;

// ReSharper disable once HollowTypeName
internal sealed class MachineLoader : SettingsLoader
{
    public override MiteZa.fsettings.Machine LoadMachine( string filePath, out bool success, out string message )
    {
        bool unsupportedFormat = false;
        message = string.Empty;
        success = true;

        using ( StreamReader reader = new StreamReader( filePath ) )
        {
            // ReadLine returns null at end of file, and concatenating null gives an empty string,
            // so short files do not throw here.
            if ( (string.Empty
                  + reader.ReadLine()
                  + reader.ReadLine())
                .Contains( StringPool.GetString( 313645763 ) ) )
                unsupportedFormat = true;
        }

        if ( unsupportedFormat )
        {
            success = false;
            message = StringPool.GetString( 313645746 );
            return null;
        }

        // Reopened from the start because the reader above has already consumed lines.
        // Deserialization errors propagate, and success stays true on a normal return.
        using ( FileStream stream = new FileStream( filePath, FileMode.Open, FileAccess.Read ) )
        {
            var serializer = new XmlSerializer( typeof( MiteZa.fsettings.Machine ) );

            return ( MiteZa.fsettings.Machine ) serializer.Deserialize( stream );
        }
    }
}
