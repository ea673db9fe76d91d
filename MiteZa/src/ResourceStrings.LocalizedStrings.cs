internal sealed partial class ResourceStrings {
    /// <summary>
    /// LocalizedString0012 calls GetResourceManager(), turns the number 313706904 into a lookup
    /// name with StringPool.GetString, and passes that name and akge to GetString. It returns that
    /// result unchanged. Nothing is cached here, so every call repeats both lookups. Whatever akge
    /// holds at the moment of the call is what gets passed, so code that changes akge between two
    /// calls can get different text from the same method. Every method below has this same body and
    /// differs only in the number it passes.
    /// </summary>
    public static string LocalizedString0012() {
        return GetResourceManager().GetString(StringPool.GetString(313706904), akge);
    }
    /// <summary>
    /// Within a run, the numbers mostly fall as the method names rise: 313706904, then 313706885
    /// here, then 313707090 next. A method's number therefore can't be worked out from its name or
    /// its position, and must be copied exactly when a method is edited or moved.
    /// </summary>
    public static string LocalizedString0022() {
        return GetResourceManager().GetString(StringPool.GetString(313706885), akge);
    }
    public static string LocalizedString0032() {
        return GetResourceManager().GetString(StringPool.GetString(313707090), akge);
    }
    public static string LocalizedString0042() {
        return GetResourceManager().GetString(StringPool.GetString(313707061), akge);
    }
    /// <summary>
    /// 313726364 stands apart from its neighbours, which lie between 313707035 and 313707061. The
    /// number sequence is not a contiguous series, so sorting or renumbering these methods by their
    /// numbers would change which lookup name each method passes.
    /// </summary>
    public static string LocalizedString0052() {
        return GetResourceManager().GetString(StringPool.GetString(313726364), akge);
    }
    public static string LocalizedString0062() {
        return GetResourceManager().GetString(StringPool.GetString(313707035), akge);
    }
    public static string LocalizedString0072() {
        return GetResourceManager().GetString(StringPool.GetString(313707255), akge);
    }
    public static string LocalizedString0082() {
        return GetResourceManager().GetString(StringPool.GetString(313707225), akge);
    }
    public static string LocalizedString0092() {
        return GetResourceManager().GetString(StringPool.GetString(313726538), akge);
    }
    public static string LocalizedString0102() {
        return GetResourceManager().GetString(StringPool.GetString(313726512), akge);
    }
    public static string LocalizedString0112() {
        return GetResourceManager().GetString(StringPool.GetString(313726567), akge);
    }
    public static string LocalizedString0122() {
        return GetResourceManager().GetString(StringPool.GetString(313707194), akge);
    }
    public static string LocalizedString0132() {
        return GetResourceManager().GetString(StringPool.GetString(313707164), akge);
    }
    public static string LocalizedString0142() {
        return GetResourceManager().GetString(StringPool.GetString(313707382), akge);
    }
    public static string LocalizedString0152() {
        return GetResourceManager().GetString(StringPool.GetString(313707351), akge);
    }
    public static string LocalizedString0162() {
        return GetResourceManager().GetString(StringPool.GetString(313707332), akge);
    }
    public static string LocalizedString0172() {
        return GetResourceManager().GetString(StringPool.GetString(313707310), akge);
    }
    public static string LocalizedString0182() {
        return GetResourceManager().GetString(StringPool.GetString(313707295), akge);
    }
    public static string LocalizedString0192() {
        return GetResourceManager().GetString(StringPool.GetString(313707267), akge);
    }
    public static string LocalizedString0202() {
        return GetResourceManager().GetString(StringPool.GetString(313707491), akge);
    }
    public static string LocalizedString0212() {
        return GetResourceManager().GetString(StringPool.GetString(313707468), akge);
    }
    public static string LocalizedString0222() {
        return GetResourceManager().GetString(StringPool.GetString(313707429), akge);
    }
    /// <summary>
    /// From this method the numbers drop to a lower run, starting at 313705590, while the names
    /// keep stepping by ten. Nothing in this file ties a method's name to its number; the pairing
    /// lives only in each method body.
    /// </summary>
    public static string LocalizedString0232() {
        return GetResourceManager().GetString(StringPool.GetString(313705590), akge);
    }
    public static string LocalizedString0242() {
        return GetResourceManager().GetString(StringPool.GetString(313705554), akge);
    }
    public static string LocalizedString0252() {
        return GetResourceManager().GetString(StringPool.GetString(313705530), akge);
    }
    public static string LocalizedString0262() {
        return GetResourceManager().GetString(StringPool.GetString(313705502), akge);
    }
    public static string LocalizedString0272() {
        return GetResourceManager().GetString(StringPool.GetString(313705483), akge);
    }
    public static string LocalizedString0282() {
        return GetResourceManager().GetString(StringPool.GetString(313705718), akge);
    }
    public static string LocalizedString0292() {
        return GetResourceManager().GetString(StringPool.GetString(313705695), akge);
    }
    public static string LocalizedString0302() {
        return GetResourceManager().GetString(StringPool.GetString(313705673), akge);
    }
    public static string LocalizedString0312() {
        return GetResourceManager().GetString(StringPool.GetString(313705661), akge);
    }
    public static string LocalizedString0322() {
        return GetResourceManager().GetString(StringPool.GetString(313705641), akge);
    }
    public static string LocalizedString0332() {
        return GetResourceManager().GetString(StringPool.GetString(313705622), akge);
    }
    public static string LocalizedString0342() {
        return GetResourceManager().GetString(StringPool.GetString(313705605), akge);
    }
    public static string LocalizedString0352() {
        return GetResourceManager().GetString(StringPool.GetString(313705837), akge);
    }
    public static string LocalizedString0362() {
        return GetResourceManager().GetString(StringPool.GetString(313705812), akge);
    }
    public static string LocalizedString0372() {
        return GetResourceManager().GetString(StringPool.GetString(313705800), akge);
    }
    public static string LocalizedString0382() {
        return GetResourceManager().GetString(StringPool.GetString(313705788), akge);
    }
    public static string LocalizedString0392() {
        return GetResourceManager().GetString(StringPool.GetString(313705764), akge);
    }
    public static string LocalizedString0402() {
        return GetResourceManager().GetString(StringPool.GetString(313705753), akge);
    }
    public static string LocalizedString0412() {
        return GetResourceManager().GetString(StringPool.GetString(313705730), akge);
    }
    public static string LocalizedString0422() {
        return GetResourceManager().GetString(StringPool.GetString(313705965), akge);
    }
    public static string LocalizedString0432() {
        return GetResourceManager().GetString(StringPool.GetString(313705948), akge);
    }
    public static string LocalizedString0442() {
        return GetResourceManager().GetString(StringPool.GetString(313705931), akge);
    }
    public static string LocalizedString0452() {
        return GetResourceManager().GetString(StringPool.GetString(313705903), akge);
    }
    public static string LocalizedString0462() {
        return GetResourceManager().GetString(StringPool.GetString(313705874), akge);
    }
    public static string LocalizedString0472() {
        return GetResourceManager().GetString(StringPool.GetString(313705857), akge);
    }
    public static string LocalizedString0482() {
        return GetResourceManager().GetString(StringPool.GetString(313706088), akge);
    }
    public static string LocalizedString0492() {
        return GetResourceManager().GetString(StringPool.GetString(313706069), akge);
    }
    public static string LocalizedString0502() {
        return GetResourceManager().GetString(StringPool.GetString(313706042), akge);
    }
    public static string LocalizedString0512() {
        return GetResourceManager().GetString(StringPool.GetString(313706027), akge);
    }
    public static string LocalizedString0522() {
        return GetResourceManager().GetString(StringPool.GetString(313705990), akge);
    }
    public static string LocalizedString0532() {
        return GetResourceManager().GetString(StringPool.GetString(313706206), akge);
    }
    public static string LocalizedString0542() {
        return GetResourceManager().GetString(StringPool.GetString(313706169), akge);
    }
    public static string LocalizedString0552() {
        return GetResourceManager().GetString(StringPool.GetString(313706149), akge);
    }
    public static string LocalizedString0562() {
        return GetResourceManager().GetString(StringPool.GetString(313726607), akge);
    }
    public static string LocalizedString0572() {
        return GetResourceManager().GetString(StringPool.GetString(313706126), akge);
    }
    public static string LocalizedString0582() {
        return GetResourceManager().GetString(StringPool.GetString(313706360), akge);
    }
    public static string LocalizedString0592() {
        return GetResourceManager().GetString(StringPool.GetString(313706328), akge);
    }
    public static string LocalizedString0602() {
        return GetResourceManager().GetString(StringPool.GetString(313706304), akge);
    }
    public static string LocalizedString0612() {
        return GetResourceManager().GetString(StringPool.GetString(313706285), akge);
    }
    public static string LocalizedString0622() {
        return GetResourceManager().GetString(StringPool.GetString(313706248), akge);
    }
    public static string LocalizedString0632() {
        return GetResourceManager().GetString(StringPool.GetString(313706490), akge);
    }
    public static string LocalizedString0642() {
        return GetResourceManager().GetString(StringPool.GetString(313726755), akge);
    }
    public static string LocalizedString0652() {
        return GetResourceManager().GetString(StringPool.GetString(313706468), akge);
    }
    public static string LocalizedString0662() {
        return GetResourceManager().GetString(StringPool.GetString(313706444), akge);
    }
    public static string LocalizedString0672() {
        return GetResourceManager().GetString(StringPool.GetString(313706426), akge);
    }
    public static string LocalizedString0682() {
        return GetResourceManager().GetString(StringPool.GetString(313706403), akge);
    }
    public static string LocalizedString0692() {
        return GetResourceManager().GetString(StringPool.GetString(313706377), akge);
    }
    /// <summary>
    /// Another run starts here, at 313704554, and still falls within the run as the names rise. The
    /// only input that differs from method to method is the number handed to StringPool.GetString;
    /// the resource manager and akge are the same for every method.
    /// </summary>
    public static string LocalizedString0702() {
        return GetResourceManager().GetString(StringPool.GetString(313704554), akge);
    }
    public static string LocalizedString0712() {
        return GetResourceManager().GetString(StringPool.GetString(313704532), akge);
    }
    public static string LocalizedString0722() {
        return GetResourceManager().GetString(StringPool.GetString(313704516), akge);
    }
    public static string LocalizedString0732() {
        return GetResourceManager().GetString(StringPool.GetString(313704490), akge);
    }
    public static string LocalizedString0742() {
        return GetResourceManager().GetString(StringPool.GetString(313704460), akge);
    }
    public static string LocalizedString0752() {
        return GetResourceManager().GetString(StringPool.GetString(313704682), akge);
    }
    public static string LocalizedString0762() {
        return GetResourceManager().GetString(StringPool.GetString(313704655), akge);
    }
    public static string LocalizedString0772() {
        return GetResourceManager().GetString(StringPool.GetString(313724995), akge);
    }
    public static string LocalizedString0782() {
        return GetResourceManager().GetString(StringPool.GetString(313704597), akge);
    }
    public static string LocalizedString0792() {
        return GetResourceManager().GetString(StringPool.GetString(313704830), akge);
    }
    public static string LocalizedString0802() {
        return GetResourceManager().GetString(StringPool.GetString(313704798), akge);
    }
    public static string LocalizedString0812() {
        return GetResourceManager().GetString(StringPool.GetString(313704767), akge);
    }
    public static string LocalizedString0822() {
        return GetResourceManager().GetString(StringPool.GetString(313704728), akge);
    }
    public static string LocalizedString0832() {
        return GetResourceManager().GetString(StringPool.GetString(313704708), akge);
    }
    public static string LocalizedString0842() {
        return GetResourceManager().GetString(StringPool.GetString(313704945), akge);
    }
    public static string LocalizedString0852() {
        return GetResourceManager().GetString(StringPool.GetString(313704925), akge);
    }
    public static string LocalizedString0862() {
        return GetResourceManager().GetString(StringPool.GetString(313704912), akge);
    }
    public static string LocalizedString0872() {
        return GetResourceManager().GetString(StringPool.GetString(313704890), akge);
    }
    public static string LocalizedString0882() {
        return GetResourceManager().GetString(StringPool.GetString(313704874), akge);
    }
    public static string LocalizedString0892() {
        return GetResourceManager().GetString(StringPool.GetString(313704854), akge);
    }
    public static string LocalizedString0902() {
        return GetResourceManager().GetString(StringPool.GetString(313705084), akge);
    }
    public static string LocalizedString0912() {
        return GetResourceManager().GetString(StringPool.GetString(313705063), akge);
    }
    public static string LocalizedString0922() {
        return GetResourceManager().GetString(StringPool.GetString(313705042), akge);
    }
    public static string LocalizedString0932() {
        return GetResourceManager().GetString(StringPool.GetString(313705006), akge);
    }
    public static string LocalizedString0942() {
        return GetResourceManager().GetString(StringPool.GetString(313704972), akge);
    }
    public static string LocalizedString0952() {
        return GetResourceManager().GetString(StringPool.GetString(313705203), akge);
    }
    public static string LocalizedString0962() {
        return GetResourceManager().GetString(StringPool.GetString(313705186), akge);
    }
    public static string LocalizedString0972() {
        return GetResourceManager().GetString(StringPool.GetString(313705169), akge);
    }
    public static string LocalizedString0982() {
        return GetResourceManager().GetString(StringPool.GetString(313705142), akge);
    }
    public static string LocalizedString0992() {
        return GetResourceManager().GetString(StringPool.GetString(313705125), akge);
    }
    public static string LocalizedString1002() {
        return GetResourceManager().GetString(StringPool.GetString(313705097), akge);
    }
    public static string LocalizedString1012() {
        return GetResourceManager().GetString(StringPool.GetString(313705325), akge);
    }
    public static string LocalizedString1022() {
        return GetResourceManager().GetString(StringPool.GetString(313705305), akge);
    }
    public static string LocalizedString1032() {
        return GetResourceManager().GetString(StringPool.GetString(313705279), akge);
    }
    public static string LocalizedString1042() {
        return GetResourceManager().GetString(StringPool.GetString(313705260), akge);
    }
    public static string LocalizedString1052() {
        return GetResourceManager().GetString(StringPool.GetString(313726322), akge);
    }
    public static string LocalizedString1062() {
        return GetResourceManager().GetString(StringPool.GetString(313705221), akge);
    }
    public static string LocalizedString1072() {
        return GetResourceManager().GetString(StringPool.GetString(313705450), akge);
    }
    public static string LocalizedString1082() {
        return GetResourceManager().GetString(StringPool.GetString(313705429), akge);
    }
    public static string LocalizedString1092() {
        return GetResourceManager().GetString(StringPool.GetString(313705400), akge);
    }
    public static string LocalizedString1102() {
        return GetResourceManager().GetString(StringPool.GetString(313705368), akge);
    }
    public static string LocalizedString1112() {
        return GetResourceManager().GetString(StringPool.GetString(313711740), akge);
    }
    public static string LocalizedString1122() {
        return GetResourceManager().GetString(StringPool.GetString(313711708), akge);
    }
    public static string LocalizedString1132() {
        return GetResourceManager().GetString(StringPool.GetString(313711676), akge);
    }
    public static string LocalizedString1142() {
        return GetResourceManager().GetString(StringPool.GetString(313711651), akge);
    }
    public static string LocalizedString1152() {
        return GetResourceManager().GetString(StringPool.GetString(313711628), akge);
    }
    public static string LocalizedString1162() {
        return GetResourceManager().GetString(StringPool.GetString(313711868), akge);
    }
    public static string LocalizedString1172() {
        return GetResourceManager().GetString(StringPool.GetString(313711849), akge);
    }
    public static string LocalizedString1182() {
        return GetResourceManager().GetString(StringPool.GetString(313711831), akge);
    }
    public static string LocalizedString1192() {
        return GetResourceManager().GetString(StringPool.GetString(313711805), akge);
    }
    public static string LocalizedString1202() {
        return GetResourceManager().GetString(StringPool.GetString(313711782), akge);
    }
    public static string LocalizedString1212() {
        return GetResourceManager().GetString(StringPool.GetString(313711769), akge);
    }
    public static string LocalizedString1222() {
        return GetResourceManager().GetString(StringPool.GetString(313711995), akge);
    }
    public static string LocalizedString1232() {
        return GetResourceManager().GetString(StringPool.GetString(313711970), akge);
    }
    public static string LocalizedString1242() {
        return GetResourceManager().GetString(StringPool.GetString(313711941), akge);
    }
    /// <summary>
    /// 313782969 lies far above the surrounding 313711xxx numbers. That is the same kind of outlier
    /// as in LocalizedString0052, so a method's number can't be checked against its neighbours to
    /// spot a mistyped value.
    /// </summary>
    public static string LocalizedString1252() {
        return GetResourceManager().GetString(StringPool.GetString(313782969), akge);
    }
    public static string LocalizedString1262() {
        return GetResourceManager().GetString(StringPool.GetString(313711908), akge);
    }
    public static string LocalizedString1272() {
        return GetResourceManager().GetString(StringPool.GetString(313711888), akge);
    }
    public static string LocalizedString1282() {
        return GetResourceManager().GetString(StringPool.GetString(313712120), akge);
    }
    public static string LocalizedString1292() {
        return GetResourceManager().GetString(StringPool.GetString(313782987), akge);
    }
    public static string LocalizedString1302() {
        return GetResourceManager().GetString(StringPool.GetString(313712085), akge);
    }
    public static string LocalizedString1312() {
        return GetResourceManager().GetString(StringPool.GetString(313712061), akge);
    }
    public static string LocalizedString1322() {
        return GetResourceManager().GetString(StringPool.GetString(313712033), akge);
    }
    public static string LocalizedString1332() {
        return GetResourceManager().GetString(StringPool.GetString(313712006), akge);
    }
    public static string LocalizedString1342() {
        return GetResourceManager().GetString(StringPool.GetString(313712235), akge);
    }
    public static string LocalizedString1352() {
        return GetResourceManager().GetString(StringPool.GetString(313712217), akge);
    }
    public static string LocalizedString1362() {
        return GetResourceManager().GetString(StringPool.GetString(313712195), akge);
    }
    public static string LocalizedString1372() {
        return GetResourceManager().GetString(StringPool.GetString(313712168), akge);
    }
    public static string LocalizedString1382() {
        return GetResourceManager().GetString(StringPool.GetString(313712138), akge);
    }
    public static string LocalizedString1392() {
        return GetResourceManager().GetString(StringPool.GetString(313712371), akge);
    }
    public static string LocalizedString1402() {
        return GetResourceManager().GetString(StringPool.GetString(313712332), akge);
    }
    public static string LocalizedString1412() {
        return GetResourceManager().GetString(StringPool.GetString(313712308), akge);
    }
    public static string LocalizedString1422() {
        return GetResourceManager().GetString(StringPool.GetString(313712290), akge);
    }
    public static string LocalizedString1432() {
        return GetResourceManager().GetString(StringPool.GetString(313712274), akge);
    }
    public static string LocalizedString1442() {
        return GetResourceManager().GetString(StringPool.GetString(313712509), akge);
    }
    public static string LocalizedString1452() {
        return GetResourceManager().GetString(StringPool.GetString(313712492), akge);
    }
    public static string LocalizedString1462() {
        return GetResourceManager().GetString(StringPool.GetString(313712475), akge);
    }
    public static string LocalizedString1472() {
        return GetResourceManager().GetString(StringPool.GetString(313712453), akge);
    }
    public static string LocalizedString1482() {
        return GetResourceManager().GetString(StringPool.GetString(313712426), akge);
    }
    public static string LocalizedString1492() {
        return GetResourceManager().GetString(StringPool.GetString(313712393), akge);
    }
    public static string LocalizedString1502() {
        return GetResourceManager().GetString(StringPool.GetString(313712618), akge);
    }
    public static string LocalizedString1512() {
        return GetResourceManager().GetString(StringPool.GetString(313712591), akge);
    }
    public static string LocalizedString1522() {
        return GetResourceManager().GetString(StringPool.GetString(313712555), akge);
    }
    public static string LocalizedString1532() {
        return GetResourceManager().GetString(StringPool.GetString(313712535), akge);
    }
    public static string LocalizedString1542() {
        return GetResourceManager().GetString(StringPool.GetString(313712515), akge);
    }
    public static string LocalizedString1552() {
        return GetResourceManager().GetString(StringPool.GetString(313710697), akge);
    }
    public static string LocalizedString1562() {
        return GetResourceManager().GetString(StringPool.GetString(313710677), akge);
    }
    public static string LocalizedString1572() {
        return GetResourceManager().GetString(StringPool.GetString(313710655), akge);
    }
    public static string LocalizedString1582() {
        return GetResourceManager().GetString(StringPool.GetString(313710635), akge);
    }
    public static string LocalizedString1592() {
        return GetResourceManager().GetString(StringPool.GetString(313725100), akge);
    }
    public static string LocalizedString1602() {
        return GetResourceManager().GetString(StringPool.GetString(313710614), akge);
    }
    public static string LocalizedString1612() {
        return GetResourceManager().GetString(StringPool.GetString(313710599), akge);
    }
    public static string LocalizedString1622() {
        return GetResourceManager().GetString(StringPool.GetString(313710833), akge);
    }
    public static string LocalizedString1632() {
        return GetResourceManager().GetString(StringPool.GetString(313710810), akge);
    }
    public static string LocalizedString1642() {
        return GetResourceManager().GetString(StringPool.GetString(313710790), akge);
    }
    public static string LocalizedString1652() {
        return GetResourceManager().GetString(StringPool.GetString(313710764), akge);
    }
    public static string LocalizedString1662() {
        return GetResourceManager().GetString(StringPool.GetString(313710750), akge);
    }
    public static string LocalizedString1672() {
        return GetResourceManager().GetString(StringPool.GetString(313710970), akge);
    }
    public static string LocalizedString1682() {
        return GetResourceManager().GetString(StringPool.GetString(313710924), akge);
    }
    public static string LocalizedString1692() {
        return GetResourceManager().GetString(StringPool.GetString(313710909), akge);
    }
    public static string LocalizedString1702() {
        return GetResourceManager().GetString(StringPool.GetString(313710886), akge);
    }
    public static string LocalizedString1712() {
        return GetResourceManager().GetString(StringPool.GetString(313710865), akge);
    }
    public static string LocalizedString1722() {
        return GetResourceManager().GetString(StringPool.GetString(313711091), akge);
    }
    public static string LocalizedString1732() {
        return GetResourceManager().GetString(StringPool.GetString(313711062), akge);
    }
    public static string LocalizedString1742() {
        return GetResourceManager().GetString(StringPool.GetString(313711024), akge);
    }
    public static string LocalizedString1752() {
        return GetResourceManager().GetString(StringPool.GetString(313710982), akge);
    }
    public static string LocalizedString1762() {
        return GetResourceManager().GetString(StringPool.GetString(313711194), akge);
    }
    public static string LocalizedString1772() {
        return GetResourceManager().GetString(StringPool.GetString(313711146), akge);
    }
    public static string LocalizedString1782() {
        return GetResourceManager().GetString(StringPool.GetString(313711124), akge);
    }
    public static string LocalizedString1792() {
        return GetResourceManager().GetString(StringPool.GetString(313711335), akge);
    }
    public static string LocalizedString1802() {
        return GetResourceManager().GetString(StringPool.GetString(313711322), akge);
    }
    public static string LocalizedString1812() {
        return GetResourceManager().GetString(StringPool.GetString(313711310), akge);
    }
    public static string LocalizedString1822() {
        return GetResourceManager().GetString(StringPool.GetString(313711296), akge);
    }
    public static string LocalizedString1832() {
        return GetResourceManager().GetString(StringPool.GetString(313711276), akge);
    }
    public static string LocalizedString1842() {
        return GetResourceManager().GetString(StringPool.GetString(313725308), akge);
    }
    public static string LocalizedString1852() {
        return GetResourceManager().GetString(StringPool.GetString(313711265), akge);
    }
    public static string LocalizedString1862() {
        return GetResourceManager().GetString(StringPool.GetString(313711239), akge);
    }
    public static string LocalizedString1872() {
        return GetResourceManager().GetString(StringPool.GetString(313711474), akge);
    }
    public static string LocalizedString1882() {
        return GetResourceManager().GetString(StringPool.GetString(313711439), akge);
    }
    public static string LocalizedString1892() {
        return GetResourceManager().GetString(StringPool.GetString(313711407), akge);
    }
    public static string LocalizedString1902() {
        return GetResourceManager().GetString(StringPool.GetString(313711371), akge);
    }
    public static string LocalizedString1912() {
        return GetResourceManager().GetString(StringPool.GetString(313711597), akge);
    }
    public static string LocalizedString1922() {
        return GetResourceManager().GetString(StringPool.GetString(313711563), akge);
    }
    public static string LocalizedString1932() {
        return GetResourceManager().GetString(StringPool.GetString(313725254), akge);
    }
    public static string LocalizedString1942() {
        return GetResourceManager().GetString(StringPool.GetString(313711539), akge);
    }
    public static string LocalizedString1952() {
        return GetResourceManager().GetString(StringPool.GetString(313711522), akge);
    }
    public static string LocalizedString1962() {
        return GetResourceManager().GetString(StringPool.GetString(313711495), akge);
    }
    public static string LocalizedString1972() {
        return GetResourceManager().GetString(StringPool.GetString(313725241), akge);
    }
    public static string LocalizedString1982() {
        return GetResourceManager().GetString(StringPool.GetString(313725225), akge);
    }
    public static string LocalizedString1992() {
        return GetResourceManager().GetString(StringPool.GetString(313725206), akge);
    }
    /// <summary>
    /// Two neighbouring methods here use numbers from different runs: 313725417 in this method and
    /// 313783161 in the next. Each method's lookup still depends only on its own literal.
    /// </summary>
    public static string LocalizedString2002() {
        return GetResourceManager().GetString(StringPool.GetString(313725417), akge);
    }
    public static string LocalizedString2012() {
        return GetResourceManager().GetString(StringPool.GetString(313783161), akge);
    }
    public static string LocalizedString2022() {
        return GetResourceManager().GetString(StringPool.GetString(313725401), akge);
    }
    public static string LocalizedString2032() {
        return GetResourceManager().GetString(StringPool.GetString(313709679), akge);
    }
    public static string LocalizedString2042() {
        return GetResourceManager().GetString(StringPool.GetString(313709663), akge);
    }
    public static string LocalizedString2052() {
        return GetResourceManager().GetString(StringPool.GetString(313725359), akge);
    }
    public static string LocalizedString2062() {
        return GetResourceManager().GetString(StringPool.GetString(313709640), akge);
    }
    public static string LocalizedString2072() {
        return GetResourceManager().GetString(StringPool.GetString(313709616), akge);
    }
    public static string LocalizedString2082() {
        return GetResourceManager().GetString(StringPool.GetString(313709579), akge);
    }
    public static string LocalizedString2092() {
        return GetResourceManager().GetString(StringPool.GetString(313709811), akge);
    }
    public static string LocalizedString2102() {
        return GetResourceManager().GetString(StringPool.GetString(313709793), akge);
    }
    public static string LocalizedString2112() {
        return GetResourceManager().GetString(StringPool.GetString(313709745), akge);
    }
    public static string LocalizedString2122() {
        return GetResourceManager().GetString(StringPool.GetString(313709716), akge);
    }
    public static string LocalizedString2132() {
        return GetResourceManager().GetString(StringPool.GetString(313709703), akge);
    }
    public static string LocalizedString2142() {
        return GetResourceManager().GetString(StringPool.GetString(313709936), akge);
    }
    public static string LocalizedString2152() {
        return GetResourceManager().GetString(StringPool.GetString(313709917), akge);
    }
    public static string LocalizedString2162() {
        return GetResourceManager().GetString(StringPool.GetString(313709896), akge);
    }
    public static string LocalizedString2172() {
        return GetResourceManager().GetString(StringPool.GetString(313709867), akge);
    }
    public static string LocalizedString2182() {
        return GetResourceManager().GetString(StringPool.GetString(313709849), akge);
    }
    public static string LocalizedString2192() {
        return GetResourceManager().GetString(StringPool.GetString(313709828), akge);
    }
    public static string LocalizedString2202() {
        return GetResourceManager().GetString(StringPool.GetString(313710070), akge);
    }
    public static string LocalizedString2212() {
        return GetResourceManager().GetString(StringPool.GetString(313710059), akge);
    }
    public static string LocalizedString2222() {
        return GetResourceManager().GetString(StringPool.GetString(313710042), akge);
    }
    public static string LocalizedString2232() {
        return GetResourceManager().GetString(StringPool.GetString(313710013), akge);
    }
    public static string LocalizedString2242() {
        return GetResourceManager().GetString(StringPool.GetString(313709983), akge);
    }
    public static string LocalizedString2252() {
        return GetResourceManager().GetString(StringPool.GetString(313725347), akge);
    }
    public static string LocalizedString2262() {
        return GetResourceManager().GetString(StringPool.GetString(313709958), akge);
    }
    public static string LocalizedString2272() {
        return GetResourceManager().GetString(StringPool.GetString(313710185), akge);
    }
    public static string LocalizedString2282() {
        return GetResourceManager().GetString(StringPool.GetString(313710167), akge);
    }
    public static string LocalizedString2292() {
        return GetResourceManager().GetString(StringPool.GetString(313710130), akge);
    }
    public static string LocalizedString2302() {
        return GetResourceManager().GetString(StringPool.GetString(313710112), akge);
    }
    public static string LocalizedString2312() {
        return GetResourceManager().GetString(StringPool.GetString(313725333), akge);
    }
    public static string LocalizedString2322() {
        return GetResourceManager().GetString(StringPool.GetString(313710328), akge);
    }
    public static string LocalizedString2332() {
        return GetResourceManager().GetString(StringPool.GetString(313710296), akge);
    }
    public static string LocalizedString2342() {
        return GetResourceManager().GetString(StringPool.GetString(313710278), akge);
    }
    public static string LocalizedString2352() {
        return GetResourceManager().GetString(StringPool.GetString(313710265), akge);
    }
    public static string LocalizedString2362() {
        return GetResourceManager().GetString(StringPool.GetString(313710249), akge);
    }
    public static string LocalizedString2372() {
        return GetResourceManager().GetString(StringPool.GetString(313710234), akge);
    }
    public static string LocalizedString2382() {
        return GetResourceManager().GetString(StringPool.GetString(313710220), akge);
    }
    public static string LocalizedString2392() {
        return GetResourceManager().GetString(StringPool.GetString(313710440), akge);
    }
    public static string LocalizedString2402() {
        return GetResourceManager().GetString(StringPool.GetString(313710404), akge);
    }
    public static string LocalizedString2412() {
        return GetResourceManager().GetString(StringPool.GetString(313710360), akge);
    }
    public static string LocalizedString2422() {
        return GetResourceManager().GetString(StringPool.GetString(313710581), akge);
    }
    public static string LocalizedString2432() {
        return GetResourceManager().GetString(StringPool.GetString(313725537), akge);
    }
    public static string LocalizedString2442() {
        return GetResourceManager().GetString(StringPool.GetString(313710556), akge);
    }
    public static string LocalizedString2452() {
        return GetResourceManager().GetString(StringPool.GetString(313710535), akge);
    }
    public static string LocalizedString2462() {
        return GetResourceManager().GetString(StringPool.GetString(313710510), akge);
    }
    public static string LocalizedString2472() {
        return GetResourceManager().GetString(StringPool.GetString(313710487), akge);
    }
    public static string LocalizedString2482() {
        return GetResourceManager().GetString(StringPool.GetString(313708666), akge);
    }
    public static string LocalizedString2492() {
        return GetResourceManager().GetString(StringPool.GetString(313708638), akge);
    }
    public static string LocalizedString2502() {
        return GetResourceManager().GetString(StringPool.GetString(313708610), akge);
    }
    public static string LocalizedString2512() {
        return GetResourceManager().GetString(StringPool.GetString(313708581), akge);
    }
    public static string LocalizedString2522() {
        return GetResourceManager().GetString(StringPool.GetString(313708546), akge);
    }
    public static string LocalizedString2532() {
        return GetResourceManager().GetString(StringPool.GetString(313708781), akge);
    }
    public static string LocalizedString2542() {
        return GetResourceManager().GetString(StringPool.GetString(313708757), akge);
    }
    public static string LocalizedString2552() {
        return GetResourceManager().GetString(StringPool.GetString(313708733), akge);
    }
    public static string LocalizedString2562() {
        return GetResourceManager().GetString(StringPool.GetString(313708700), akge);
    }
    public static string LocalizedString2572() {
        return GetResourceManager().GetString(StringPool.GetString(313708924), akge);
    }
    public static string LocalizedString2582() {
        return GetResourceManager().GetString(StringPool.GetString(313708897), akge);
    }
    public static string LocalizedString2592() {
        return GetResourceManager().GetString(StringPool.GetString(313708865), akge);
    }
    public static string LocalizedString2602() {
        return GetResourceManager().GetString(StringPool.GetString(313708832), akge);
    }
    public static string LocalizedString2612() {
        return GetResourceManager().GetString(StringPool.GetString(313708805), akge);
    }
    public static string LocalizedString2622() {
        return GetResourceManager().GetString(StringPool.GetString(313709030), akge);
    }
    public static string LocalizedString2632() {
        return GetResourceManager().GetString(StringPool.GetString(313709003), akge);
    }
    public static string LocalizedString2642() {
        return GetResourceManager().GetString(StringPool.GetString(313708972), akge);
    }
    public static string LocalizedString2652() {
        return GetResourceManager().GetString(StringPool.GetString(313708942), akge);
    }
    public static string LocalizedString2662() {
        return GetResourceManager().GetString(StringPool.GetString(313709173), akge);
    }
    public static string LocalizedString2672() {
        return GetResourceManager().GetString(StringPool.GetString(313709154), akge);
    }
    public static string LocalizedString2682() {
        return GetResourceManager().GetString(StringPool.GetString(313709133), akge);
    }
    public static string LocalizedString2692() {
        return GetResourceManager().GetString(StringPool.GetString(313709081), akge);
    }
    public static string LocalizedString2702() {
        return GetResourceManager().GetString(StringPool.GetString(313725719), akge);
    }
    public static string LocalizedString2712() {
        return GetResourceManager().GetString(StringPool.GetString(313725933), akge);
    }
    public static string LocalizedString2722() {
        return GetResourceManager().GetString(StringPool.GetString(313709281), akge);
    }
    public static string LocalizedString2732() {
        return GetResourceManager().GetString(StringPool.GetString(313725907), akge);
    }
    public static string LocalizedString2742() {
        return GetResourceManager().GetString(StringPool.GetString(313709251), akge);
    }
    public static string LocalizedString2752() {
        return GetResourceManager().GetString(StringPool.GetString(313709227), akge);
    }
    public static string LocalizedString2762() {
        return GetResourceManager().GetString(StringPool.GetString(313709204), akge);
    }
    public static string LocalizedString2772() {
        return GetResourceManager().GetString(StringPool.GetString(313709438), akge);
    }
    public static string LocalizedString2782() {
        return GetResourceManager().GetString(StringPool.GetString(313709420), akge);
    }
    public static string LocalizedString2792() {
        return GetResourceManager().GetString(StringPool.GetString(313709400), akge);
    }
    public static string LocalizedString2802() {
        return GetResourceManager().GetString(StringPool.GetString(313709377), akge);
    }
    public static string LocalizedString2812() {
        return GetResourceManager().GetString(StringPool.GetString(313709346), akge);
    }
    public static string LocalizedString2822() {
        return GetResourceManager().GetString(StringPool.GetString(313709326), akge);
    }
    public static string LocalizedString2832() {
        return GetResourceManager().GetString(StringPool.GetString(313732215), akge);
    }
    public static string LocalizedString2842() {
        return GetResourceManager().GetString(StringPool.GetString(313732192), akge);
    }
    public static string LocalizedString2852() {
        return GetResourceManager().GetString(StringPool.GetString(313709556), akge);
    }
    public static string LocalizedString2862() {
        return GetResourceManager().GetString(StringPool.GetString(313783000), akge);
    }
    public static string LocalizedString2872() {
        return GetResourceManager().GetString(StringPool.GetString(313709539), akge);
    }
    public static string LocalizedString2882() {
        return GetResourceManager().GetString(StringPool.GetString(313709515), akge);
    }
    public static string LocalizedString2892() {
        return GetResourceManager().GetString(StringPool.GetString(313709489), akge);
    }
    public static string LocalizedString2902() {
        return GetResourceManager().GetString(StringPool.GetString(313732150), akge);
    }
    public static string LocalizedString2912() {
        return GetResourceManager().GetString(StringPool.GetString(313709459), akge);
    }
    public static string LocalizedString2922() {
        return GetResourceManager().GetString(StringPool.GetString(313732129), akge);
    }
    /// <summary>
    /// The numbers switch to the 313715xxx run here, with outliers in the 313732xxx range mixed in
    /// further down. Each method is still independent of the others, so changing one body affects
    /// no other method.
    /// </summary>
    public static string LocalizedString2932() {
        return GetResourceManager().GetString(StringPool.GetString(313715830), akge);
    }
    public static string LocalizedString2942() {
        return GetResourceManager().GetString(StringPool.GetString(313715802), akge);
    }
    public static string LocalizedString2952() {
        return GetResourceManager().GetString(StringPool.GetString(313715780), akge);
    }
    public static string LocalizedString2962() {
        return GetResourceManager().GetString(StringPool.GetString(313732109), akge);
    }
    public static string LocalizedString2972() {
        return GetResourceManager().GetString(StringPool.GetString(313715765), akge);
    }
    public static string LocalizedString2982() {
        return GetResourceManager().GetString(StringPool.GetString(313715734), akge);
    }
    public static string LocalizedString2992() {
        return GetResourceManager().GetString(StringPool.GetString(313715954), akge);
    }
    public static string LocalizedString3002() {
        return GetResourceManager().GetString(StringPool.GetString(313715922), akge);
    }
    public static string LocalizedString3012() {
        return GetResourceManager().GetString(StringPool.GetString(313715901), akge);
    }
    public static string LocalizedString3022() {
        return GetResourceManager().GetString(StringPool.GetString(313715872), akge);
    }
    public static string LocalizedString3032() {
        return GetResourceManager().GetString(StringPool.GetString(313716085), akge);
    }
    public static string LocalizedString3042() {
        return GetResourceManager().GetString(StringPool.GetString(313716059), akge);
    }
    public static string LocalizedString3052() {
        return GetResourceManager().GetString(StringPool.GetString(313716024), akge);
    }
    public static string LocalizedString3062() {
        return GetResourceManager().GetString(StringPool.GetString(313715991), akge);
    }
    public static string LocalizedString3072() {
        return GetResourceManager().GetString(StringPool.GetString(313716211), akge);
    }
    public static string LocalizedString3082() {
        return GetResourceManager().GetString(StringPool.GetString(313716174), akge);
    }
    public static string LocalizedString3092() {
        return GetResourceManager().GetString(StringPool.GetString(313716149), akge);
    }
    public static string LocalizedString3102() {
        return GetResourceManager().GetString(StringPool.GetString(313716112), akge);
    }
    public static string LocalizedString3112() {
        return GetResourceManager().GetString(StringPool.GetString(313716334), akge);
    }
    public static string LocalizedString3122() {
        return GetResourceManager().GetString(StringPool.GetString(313716296), akge);
    }
    public static string LocalizedString3132() {
        return GetResourceManager().GetString(StringPool.GetString(313716275), akge);
    }
    public static string LocalizedString3142() {
        return GetResourceManager().GetString(StringPool.GetString(313732339), akge);
    }
    public static string LocalizedString3152() {
        return GetResourceManager().GetString(StringPool.GetString(313716246), akge);
    }
    public static string LocalizedString3162() {
        return GetResourceManager().GetString(StringPool.GetString(313716474), akge);
    }
    public static string LocalizedString3172() {
        return GetResourceManager().GetString(StringPool.GetString(313716442), akge);
    }
    public static string LocalizedString3182() {
        return GetResourceManager().GetString(StringPool.GetString(313732321), akge);
    }
    public static string LocalizedString3192() {
        return GetResourceManager().GetString(StringPool.GetString(313716420), akge);
    }
    public static string LocalizedString3202() {
        return GetResourceManager().GetString(StringPool.GetString(313716396), akge);
    }
    public static string LocalizedString3212() {
        return GetResourceManager().GetString(StringPool.GetString(313716362), akge);
    }
    public static string LocalizedString3222() {
        return GetResourceManager().GetString(StringPool.GetString(313716597), akge);
    }
    public static string LocalizedString3232() {
        return GetResourceManager().GetString(StringPool.GetString(313716566), akge);
    }
    public static string LocalizedString3242() {
        return GetResourceManager().GetString(StringPool.GetString(313716541), akge);
    }
    public static string LocalizedString3252() {
        return GetResourceManager().GetString(StringPool.GetString(313716527), akge);
    }
    public static string LocalizedString3262() {
        return GetResourceManager().GetString(StringPool.GetString(313716508), akge);
    }
    public static string LocalizedString3272() {
        return GetResourceManager().GetString(StringPool.GetString(313716493), akge);
    }
    public static string LocalizedString3282() {
        return GetResourceManager().GetString(StringPool.GetString(313716721), akge);
    }
    public static string LocalizedString3292() {
        return GetResourceManager().GetString(StringPool.GetString(313716704), akge);
    }
    public static string LocalizedString3302() {
        return GetResourceManager().GetString(StringPool.GetString(313716682), akge);
    }
    public static string LocalizedString3312() {
        return GetResourceManager().GetString(StringPool.GetString(313716656), akge);
    }
    /// <summary>
    /// LocalizedString3322 ends the list in the same shape: it fetches the resource manager, turns
    /// 313716641 into a lookup name and returns what GetString gives back for that name and akge. A
    /// new method of this shape works only if StringPool.GetString accepts its number. Within this
    /// file nothing reads the method names, which here end in 2 and step by ten.
    /// </summary>
    public static string LocalizedString3322() {
        return GetResourceManager().GetString(StringPool.GetString(313716641), akge);
    }
}
