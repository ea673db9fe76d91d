/// <summary>
/// Accessors that callers use but that no part of ResourceStrings declared. They have the shape of
/// their siblings. The ids these accessors pass to StringPool are hidden, so each one here passes a
/// placeholder id of its own: LocalizedStringNNN passes 313790000 + NNN and ResourceTextNNN passes
/// 313791000 + NNN. Both ranges lie above the range of the real ids (313524233-313786352), so no
/// placeholder key falls on a real one. Replace a placeholder only with the accessor's real id.
/// </summary>
internal sealed partial class ResourceStrings {
    /// <summary>
    /// Every accessor here takes the same two steps: StringPool turns the numeric id into a key,
    /// then the resource manager looks that key up with akge. Nothing is cached, so each call
    /// repeats both lookups. A caller that needs the text many times can keep the returned string.
    /// </summary>
    public static string LocalizedString001() {
        // The id is 313790000 plus the three-digit suffix of the method name, so
        // LocalizedString001 passes 313790001. The suffix and the last three digits of the id must
        // agree, and copying this method for a new suffix means changing both.
        return GetResourceManager().GetString(StringPool.GetString(313790001), akge);
    }
    public static string LocalizedString002() {
        // Every accessor passes the same akge, so a change to it affects all of them alike.
        return GetResourceManager().GetString(StringPool.GetString(313790002), akge);
    }
    public static string LocalizedString004() {
        return GetResourceManager().GetString(StringPool.GetString(313790004), akge);
    }
    public static string LocalizedString005() {
        return GetResourceManager().GetString(StringPool.GetString(313790005), akge);
    }
    public static string LocalizedString006() {
        return GetResourceManager().GetString(StringPool.GetString(313790006), akge);
    }
    public static string LocalizedString007() {
        return GetResourceManager().GetString(StringPool.GetString(313790007), akge);
    }
    public static string LocalizedString015() {
        return GetResourceManager().GetString(StringPool.GetString(313790015), akge);
    }
    public static string LocalizedString016() {
        return GetResourceManager().GetString(StringPool.GetString(313790016), akge);
    }
    public static string LocalizedString017() {
        return GetResourceManager().GetString(StringPool.GetString(313790017), akge);
    }
    public static string LocalizedString018() {
        return GetResourceManager().GetString(StringPool.GetString(313790018), akge);
    }
    public static string LocalizedString019() {
        return GetResourceManager().GetString(StringPool.GetString(313790019), akge);
    }
    public static string LocalizedString021() {
        return GetResourceManager().GetString(StringPool.GetString(313790021), akge);
    }
    public static string LocalizedString024() {
        return GetResourceManager().GetString(StringPool.GetString(313790024), akge);
    }
    public static string LocalizedString025() {
        return GetResourceManager().GetString(StringPool.GetString(313790025), akge);
    }
    public static string LocalizedString032() {
        return GetResourceManager().GetString(StringPool.GetString(313790032), akge);
    }
    public static string LocalizedString034() {
        return GetResourceManager().GetString(StringPool.GetString(313790034), akge);
    }
    public static string LocalizedString035() {
        return GetResourceManager().GetString(StringPool.GetString(313790035), akge);
    }
    public static string LocalizedString040() {
        return GetResourceManager().GetString(StringPool.GetString(313790040), akge);
    }
    public static string LocalizedString041() {
        return GetResourceManager().GetString(StringPool.GetString(313790041), akge);
    }
    public static string LocalizedString042() {
        return GetResourceManager().GetString(StringPool.GetString(313790042), akge);
    }
    public static string LocalizedString043() {
        return GetResourceManager().GetString(StringPool.GetString(313790043), akge);
    }
    public static string LocalizedString044() {
        return GetResourceManager().GetString(StringPool.GetString(313790044), akge);
    }
    public static string LocalizedString045() {
        return GetResourceManager().GetString(StringPool.GetString(313790045), akge);
    }
    public static string LocalizedString046() {
        return GetResourceManager().GetString(StringPool.GetString(313790046), akge);
    }
    public static string LocalizedString047() {
        return GetResourceManager().GetString(StringPool.GetString(313790047), akge);
    }
    public static string LocalizedString050() {
        return GetResourceManager().GetString(StringPool.GetString(313790050), akge);
    }
    public static string LocalizedString051() {
        return GetResourceManager().GetString(StringPool.GetString(313790051), akge);
    }
    public static string LocalizedString052() {
        return GetResourceManager().GetString(StringPool.GetString(313790052), akge);
    }
    public static string LocalizedString054() {
        return GetResourceManager().GetString(StringPool.GetString(313790054), akge);
    }
    public static string LocalizedString055() {
        return GetResourceManager().GetString(StringPool.GetString(313790055), akge);
    }
    public static string LocalizedString056() {
        return GetResourceManager().GetString(StringPool.GetString(313790056), akge);
    }
    public static string LocalizedString057() {
        return GetResourceManager().GetString(StringPool.GetString(313790057), akge);
    }
    public static string LocalizedString060() {
        return GetResourceManager().GetString(StringPool.GetString(313790060), akge);
    }
    public static string LocalizedString061() {
        return GetResourceManager().GetString(StringPool.GetString(313790061), akge);
    }
    public static string LocalizedString062() {
        return GetResourceManager().GetString(StringPool.GetString(313790062), akge);
    }
    public static string LocalizedString063() {
        return GetResourceManager().GetString(StringPool.GetString(313790063), akge);
    }
    public static string LocalizedString064() {
        return GetResourceManager().GetString(StringPool.GetString(313790064), akge);
    }
    public static string LocalizedString066() {
        return GetResourceManager().GetString(StringPool.GetString(313790066), akge);
    }
    public static string LocalizedString067() {
        return GetResourceManager().GetString(StringPool.GetString(313790067), akge);
    }
    public static string LocalizedString068() {
        return GetResourceManager().GetString(StringPool.GetString(313790068), akge);
    }
    public static string LocalizedString074() {
        return GetResourceManager().GetString(StringPool.GetString(313790074), akge);
    }
    public static string LocalizedString075() {
        return GetResourceManager().GetString(StringPool.GetString(313790075), akge);
    }
    public static string LocalizedString076() {
        return GetResourceManager().GetString(StringPool.GetString(313790076), akge);
    }
    public static string LocalizedString077() {
        return GetResourceManager().GetString(StringPool.GetString(313790077), akge);
    }
    public static string LocalizedString079() {
        return GetResourceManager().GetString(StringPool.GetString(313790079), akge);
    }
    public static string LocalizedString080() {
        return GetResourceManager().GetString(StringPool.GetString(313790080), akge);
    }
    public static string LocalizedString081() {
        return GetResourceManager().GetString(StringPool.GetString(313790081), akge);
    }
    public static string LocalizedString084() {
        return GetResourceManager().GetString(StringPool.GetString(313790084), akge);
    }
    public static string LocalizedString089() {
        return GetResourceManager().GetString(StringPool.GetString(313790089), akge);
    }
    public static string LocalizedString090() {
        return GetResourceManager().GetString(StringPool.GetString(313790090), akge);
    }
    public static string LocalizedString099() {
        return GetResourceManager().GetString(StringPool.GetString(313790099), akge);
    }
    public static string LocalizedString100() {
        return GetResourceManager().GetString(StringPool.GetString(313790100), akge);
    }
    public static string LocalizedString102() {
        return GetResourceManager().GetString(StringPool.GetString(313790102), akge);
    }
    public static string LocalizedString103() {
        return GetResourceManager().GetString(StringPool.GetString(313790103), akge);
    }
    public static string LocalizedString106() {
        return GetResourceManager().GetString(StringPool.GetString(313790106), akge);
    }
    public static string LocalizedString108() {
        return GetResourceManager().GetString(StringPool.GetString(313790108), akge);
    }
    public static string LocalizedString115() {
        return GetResourceManager().GetString(StringPool.GetString(313790115), akge);
    }
    public static string LocalizedString117() {
        return GetResourceManager().GetString(StringPool.GetString(313790117), akge);
    }
    public static string LocalizedString120() {
        return GetResourceManager().GetString(StringPool.GetString(313790120), akge);
    }
    public static string LocalizedString122() {
        return GetResourceManager().GetString(StringPool.GetString(313790122), akge);
    }
    public static string LocalizedString123() {
        return GetResourceManager().GetString(StringPool.GetString(313790123), akge);
    }
    public static string LocalizedString125() {
        return GetResourceManager().GetString(StringPool.GetString(313790125), akge);
    }
    public static string LocalizedString127() {
        return GetResourceManager().GetString(StringPool.GetString(313790127), akge);
    }
    public static string LocalizedString128() {
        return GetResourceManager().GetString(StringPool.GetString(313790128), akge);
    }
    public static string LocalizedString129() {
        return GetResourceManager().GetString(StringPool.GetString(313790129), akge);
    }
    public static string LocalizedString131() {
        return GetResourceManager().GetString(StringPool.GetString(313790131), akge);
    }
    public static string LocalizedString134() {
        return GetResourceManager().GetString(StringPool.GetString(313790134), akge);
    }
    public static string LocalizedString137() {
        return GetResourceManager().GetString(StringPool.GetString(313790137), akge);
    }
    public static string LocalizedString138() {
        return GetResourceManager().GetString(StringPool.GetString(313790138), akge);
    }
    public static string LocalizedString139() {
        return GetResourceManager().GetString(StringPool.GetString(313790139), akge);
    }
    public static string LocalizedString141() {
        return GetResourceManager().GetString(StringPool.GetString(313790141), akge);
    }
    public static string LocalizedString142() {
        return GetResourceManager().GetString(StringPool.GetString(313790142), akge);
    }
    public static string LocalizedString145() {
        return GetResourceManager().GetString(StringPool.GetString(313790145), akge);
    }
    public static string LocalizedString149() {
        return GetResourceManager().GetString(StringPool.GetString(313790149), akge);
    }
    public static string LocalizedString156() {
        return GetResourceManager().GetString(StringPool.GetString(313790156), akge);
    }
    public static string LocalizedString163() {
        return GetResourceManager().GetString(StringPool.GetString(313790163), akge);
    }
    public static string LocalizedString164() {
        return GetResourceManager().GetString(StringPool.GetString(313790164), akge);
    }
    public static string LocalizedString165() {
        return GetResourceManager().GetString(StringPool.GetString(313790165), akge);
    }
    public static string LocalizedString166() {
        return GetResourceManager().GetString(StringPool.GetString(313790166), akge);
    }
    public static string LocalizedString167() {
        return GetResourceManager().GetString(StringPool.GetString(313790167), akge);
    }
    public static string LocalizedString168() {
        return GetResourceManager().GetString(StringPool.GetString(313790168), akge);
    }
    public static string LocalizedString170() {
        return GetResourceManager().GetString(StringPool.GetString(313790170), akge);
    }
    public static string LocalizedString173() {
        return GetResourceManager().GetString(StringPool.GetString(313790173), akge);
    }
    public static string LocalizedString175() {
        return GetResourceManager().GetString(StringPool.GetString(313790175), akge);
    }
    public static string LocalizedString177() {
        return GetResourceManager().GetString(StringPool.GetString(313790177), akge);
    }
    public static string LocalizedString180() {
        return GetResourceManager().GetString(StringPool.GetString(313790180), akge);
    }
    public static string LocalizedString184() {
        return GetResourceManager().GetString(StringPool.GetString(313790184), akge);
    }
    public static string LocalizedString185() {
        return GetResourceManager().GetString(StringPool.GetString(313790185), akge);
    }
    public static string LocalizedString186() {
        return GetResourceManager().GetString(StringPool.GetString(313790186), akge);
    }
    public static string LocalizedString187() {
        return GetResourceManager().GetString(StringPool.GetString(313790187), akge);
    }
    public static string LocalizedString188() {
        return GetResourceManager().GetString(StringPool.GetString(313790188), akge);
    }
    public static string LocalizedString190() {
        return GetResourceManager().GetString(StringPool.GetString(313790190), akge);
    }
    public static string LocalizedString191() {
        return GetResourceManager().GetString(StringPool.GetString(313790191), akge);
    }
    public static string LocalizedString192() {
        return GetResourceManager().GetString(StringPool.GetString(313790192), akge);
    }
    public static string LocalizedString214() {
        // LocalizedString214 passes 313790214. The suffix, not the method's position in the file,
        // decides the id.
        return GetResourceManager().GetString(StringPool.GetString(313790214), akge);
    }
    public static string LocalizedString215() {
        return GetResourceManager().GetString(StringPool.GetString(313790215), akge);
    }
    public static string LocalizedString223() {
        return GetResourceManager().GetString(StringPool.GetString(313790223), akge);
    }
    public static string LocalizedString224() {
        return GetResourceManager().GetString(StringPool.GetString(313790224), akge);
    }
    public static string LocalizedString228() {
        return GetResourceManager().GetString(StringPool.GetString(313790228), akge);
    }
    public static string LocalizedString229() {
        return GetResourceManager().GetString(StringPool.GetString(313790229), akge);
    }
    public static string LocalizedString230() {
        return GetResourceManager().GetString(StringPool.GetString(313790230), akge);
    }
    public static string LocalizedString231() {
        return GetResourceManager().GetString(StringPool.GetString(313790231), akge);
    }
    public static string LocalizedString233() {
        return GetResourceManager().GetString(StringPool.GetString(313790233), akge);
    }
    public static string LocalizedString238() {
        return GetResourceManager().GetString(StringPool.GetString(313790238), akge);
    }
    public static string LocalizedString239() {
        return GetResourceManager().GetString(StringPool.GetString(313790239), akge);
    }
    public static string LocalizedString240() {
        return GetResourceManager().GetString(StringPool.GetString(313790240), akge);
    }
    public static string LocalizedString241() {
        return GetResourceManager().GetString(StringPool.GetString(313790241), akge);
    }
    public static string LocalizedString242() {
        return GetResourceManager().GetString(StringPool.GetString(313790242), akge);
    }
    public static string LocalizedString243() {
        return GetResourceManager().GetString(StringPool.GetString(313790243), akge);
    }
    public static string LocalizedString245() {
        return GetResourceManager().GetString(StringPool.GetString(313790245), akge);
    }
    public static string LocalizedString246() {
        return GetResourceManager().GetString(StringPool.GetString(313790246), akge);
    }
    public static string LocalizedString253() {
        return GetResourceManager().GetString(StringPool.GetString(313790253), akge);
    }
    public static string LocalizedString254() {
        return GetResourceManager().GetString(StringPool.GetString(313790254), akge);
    }
    public static string LocalizedString256() {
        return GetResourceManager().GetString(StringPool.GetString(313790256), akge);
    }
    public static string LocalizedString257() {
        return GetResourceManager().GetString(StringPool.GetString(313790257), akge);
    }
    public static string LocalizedString258() {
        return GetResourceManager().GetString(StringPool.GetString(313790258), akge);
    }
    public static string LocalizedString259() {
        return GetResourceManager().GetString(StringPool.GetString(313790259), akge);
    }
    public static string LocalizedString261() {
        return GetResourceManager().GetString(StringPool.GetString(313790261), akge);
    }
    public static string LocalizedString262() {
        return GetResourceManager().GetString(StringPool.GetString(313790262), akge);
    }
    public static string LocalizedString263() {
        return GetResourceManager().GetString(StringPool.GetString(313790263), akge);
    }
    public static string LocalizedString264() {
        return GetResourceManager().GetString(StringPool.GetString(313790264), akge);
    }
    public static string LocalizedString265() {
        return GetResourceManager().GetString(StringPool.GetString(313790265), akge);
    }
    public static string LocalizedString267() {
        return GetResourceManager().GetString(StringPool.GetString(313790267), akge);
    }
    public static string LocalizedString270() {
        return GetResourceManager().GetString(StringPool.GetString(313790270), akge);
    }
    public static string LocalizedString271() {
        return GetResourceManager().GetString(StringPool.GetString(313790271), akge);
    }
    public static string LocalizedString276() {
        return GetResourceManager().GetString(StringPool.GetString(313790276), akge);
    }
    public static string LocalizedString277() {
        return GetResourceManager().GetString(StringPool.GetString(313790277), akge);
    }
    public static string LocalizedString278() {
        return GetResourceManager().GetString(StringPool.GetString(313790278), akge);
    }
    public static string LocalizedString279() {
        return GetResourceManager().GetString(StringPool.GetString(313790279), akge);
    }
    public static string LocalizedString281() {
        return GetResourceManager().GetString(StringPool.GetString(313790281), akge);
    }
    public static string LocalizedString282() {
        return GetResourceManager().GetString(StringPool.GetString(313790282), akge);
    }
    public static string LocalizedString283() {
        return GetResourceManager().GetString(StringPool.GetString(313790283), akge);
    }
    public static string LocalizedString286() {
        return GetResourceManager().GetString(StringPool.GetString(313790286), akge);
    }
    public static string LocalizedString293() {
        return GetResourceManager().GetString(StringPool.GetString(313790293), akge);
    }
    public static string LocalizedString297() {
        return GetResourceManager().GetString(StringPool.GetString(313790297), akge);
    }
    public static string LocalizedString299() {
        return GetResourceManager().GetString(StringPool.GetString(313790299), akge);
    }
    public static string LocalizedString306() {
        return GetResourceManager().GetString(StringPool.GetString(313790306), akge);
    }
    public static string LocalizedString312() {
        return GetResourceManager().GetString(StringPool.GetString(313790312), akge);
    }
    public static string LocalizedString313() {
        return GetResourceManager().GetString(StringPool.GetString(313790313), akge);
    }
    public static string LocalizedString315() {
        return GetResourceManager().GetString(StringPool.GetString(313790315), akge);
    }
    public static string LocalizedString317() {
        return GetResourceManager().GetString(StringPool.GetString(313790317), akge);
    }
    public static string LocalizedString322() {
        // LocalizedString322 has the highest suffix in this set and gives 313790322. Suffixes must
        // stay below 1000, because a LocalizedString1000 would pass 313791000 and land in the
        // ResourceText range.
        return GetResourceManager().GetString(StringPool.GetString(313790322), akge);
    }
    /// <summary>
    /// ResourceText accessors use the base 313791000, so ResourceText003 passes 313791003. A method
    /// moved between the two sets must also change its base, or it reads another accessor's string.
    /// For example, ResourceText005 with the 313790000 base would pass 313790005, the id of
    /// LocalizedString005.
    /// </summary>
    public static string ResourceText003() {
        // Each id is used by exactly one method in this file. Two methods sharing an id would
        // return the same string.
        return GetResourceManager().GetString(StringPool.GetString(313791003), akge);
    }
    public static string ResourceText005() {
        return GetResourceManager().GetString(StringPool.GetString(313791005), akge);
    }
    public static string ResourceText006() {
        return GetResourceManager().GetString(StringPool.GetString(313791006), akge);
    }
    public static string ResourceText007() {
        return GetResourceManager().GetString(StringPool.GetString(313791007), akge);
    }
    public static string ResourceText009() {
        return GetResourceManager().GetString(StringPool.GetString(313791009), akge);
    }
    public static string ResourceText013() {
        return GetResourceManager().GetString(StringPool.GetString(313791013), akge);
    }
    public static string ResourceText016() {
        return GetResourceManager().GetString(StringPool.GetString(313791016), akge);
    }
    public static string ResourceText019() {
        return GetResourceManager().GetString(StringPool.GetString(313791019), akge);
    }
    public static string ResourceText021() {
        return GetResourceManager().GetString(StringPool.GetString(313791021), akge);
    }
    public static string ResourceText023() {
        return GetResourceManager().GetString(StringPool.GetString(313791023), akge);
    }
    public static string ResourceText024() {
        return GetResourceManager().GetString(StringPool.GetString(313791024), akge);
    }
    public static string ResourceText028() {
        return GetResourceManager().GetString(StringPool.GetString(313791028), akge);
    }
    public static string ResourceText029() {
        return GetResourceManager().GetString(StringPool.GetString(313791029), akge);
    }
    public static string ResourceText038() {
        return GetResourceManager().GetString(StringPool.GetString(313791038), akge);
    }
    public static string ResourceText041() {
        return GetResourceManager().GetString(StringPool.GetString(313791041), akge);
    }
    public static string ResourceText044() {
        return GetResourceManager().GetString(StringPool.GetString(313791044), akge);
    }
    public static string ResourceText045() {
        return GetResourceManager().GetString(StringPool.GetString(313791045), akge);
    }
    public static string ResourceText046() {
        return GetResourceManager().GetString(StringPool.GetString(313791046), akge);
    }
    public static string ResourceText047() {
        return GetResourceManager().GetString(StringPool.GetString(313791047), akge);
    }
    public static string ResourceText049() {
        return GetResourceManager().GetString(StringPool.GetString(313791049), akge);
    }
    public static string ResourceText055() {
        return GetResourceManager().GetString(StringPool.GetString(313791055), akge);
    }
    public static string ResourceText057() {
        return GetResourceManager().GetString(StringPool.GetString(313791057), akge);
    }
    public static string ResourceText058() {
        return GetResourceManager().GetString(StringPool.GetString(313791058), akge);
    }
    public static string ResourceText059() {
        return GetResourceManager().GetString(StringPool.GetString(313791059), akge);
    }
    public static string ResourceText060() {
        return GetResourceManager().GetString(StringPool.GetString(313791060), akge);
    }
    public static string ResourceText064() {
        return GetResourceManager().GetString(StringPool.GetString(313791064), akge);
    }
    public static string ResourceText067() {
        return GetResourceManager().GetString(StringPool.GetString(313791067), akge);
    }
    public static string ResourceText068() {
        return GetResourceManager().GetString(StringPool.GetString(313791068), akge);
    }
    public static string ResourceText070() {
        return GetResourceManager().GetString(StringPool.GetString(313791070), akge);
    }
    public static string ResourceText074() {
        return GetResourceManager().GetString(StringPool.GetString(313791074), akge);
    }
    public static string ResourceText075() {
        return GetResourceManager().GetString(StringPool.GetString(313791075), akge);
    }
    public static string ResourceText076() {
        return GetResourceManager().GetString(StringPool.GetString(313791076), akge);
    }
    public static string ResourceText077() {
        return GetResourceManager().GetString(StringPool.GetString(313791077), akge);
    }
    public static string ResourceText081() {
        return GetResourceManager().GetString(StringPool.GetString(313791081), akge);
    }
    public static string ResourceText082() {
        return GetResourceManager().GetString(StringPool.GetString(313791082), akge);
    }
    public static string ResourceText083() {
        return GetResourceManager().GetString(StringPool.GetString(313791083), akge);
    }
    public static string ResourceText090() {
        return GetResourceManager().GetString(StringPool.GetString(313791090), akge);
    }
    public static string ResourceText103() {
        return GetResourceManager().GetString(StringPool.GetString(313791103), akge);
    }
    public static string ResourceText104() {
        return GetResourceManager().GetString(StringPool.GetString(313791104), akge);
    }
    public static string ResourceText105() {
        return GetResourceManager().GetString(StringPool.GetString(313791105), akge);
    }
    public static string ResourceText124() {
        return GetResourceManager().GetString(StringPool.GetString(313791124), akge);
    }
    public static string ResourceText129() {
        return GetResourceManager().GetString(StringPool.GetString(313791129), akge);
    }
    public static string ResourceText130() {
        return GetResourceManager().GetString(StringPool.GetString(313791130), akge);
    }
    public static string ResourceText135() {
        return GetResourceManager().GetString(StringPool.GetString(313791135), akge);
    }
    public static string ResourceText146() {
        return GetResourceManager().GetString(StringPool.GetString(313791146), akge);
    }
    public static string ResourceText147() {
        return GetResourceManager().GetString(StringPool.GetString(313791147), akge);
    }
    public static string ResourceText149() {
        return GetResourceManager().GetString(StringPool.GetString(313791149), akge);
    }
    public static string ResourceText151() {
        return GetResourceManager().GetString(StringPool.GetString(313791151), akge);
    }
    public static string ResourceText152() {
        return GetResourceManager().GetString(StringPool.GetString(313791152), akge);
    }
    public static string ResourceText153() {
        return GetResourceManager().GetString(StringPool.GetString(313791153), akge);
    }
    public static string ResourceText154() {
        return GetResourceManager().GetString(StringPool.GetString(313791154), akge);
    }
    public static string ResourceText155() {
        return GetResourceManager().GetString(StringPool.GetString(313791155), akge);
    }
    public static string ResourceText156() {
        return GetResourceManager().GetString(StringPool.GetString(313791156), akge);
    }
    public static string ResourceText171() {
        return GetResourceManager().GetString(StringPool.GetString(313791171), akge);
    }
    public static string ResourceText172() {
        return GetResourceManager().GetString(StringPool.GetString(313791172), akge);
    }
    public static string ResourceText177() {
        return GetResourceManager().GetString(StringPool.GetString(313791177), akge);
    }
    public static string ResourceText179() {
        return GetResourceManager().GetString(StringPool.GetString(313791179), akge);
    }
    public static string ResourceText184() {
        return GetResourceManager().GetString(StringPool.GetString(313791184), akge);
    }
    public static string ResourceText191() {
        return GetResourceManager().GetString(StringPool.GetString(313791191), akge);
    }
    public static string ResourceText192() {
        return GetResourceManager().GetString(StringPool.GetString(313791192), akge);
    }
    public static string ResourceText194() {
        return GetResourceManager().GetString(StringPool.GetString(313791194), akge);
    }
    public static string ResourceText196() {
        return GetResourceManager().GetString(StringPool.GetString(313791196), akge);
    }
    public static string ResourceText197() {
        return GetResourceManager().GetString(StringPool.GetString(313791197), akge);
    }
    public static string ResourceText198() {
        return GetResourceManager().GetString(StringPool.GetString(313791198), akge);
    }
    public static string ResourceText199() {
        return GetResourceManager().GetString(StringPool.GetString(313791199), akge);
    }
    public static string ResourceText200() {
        return GetResourceManager().GetString(StringPool.GetString(313791200), akge);
    }
    public static string ResourceText201() {
        return GetResourceManager().GetString(StringPool.GetString(313791201), akge);
    }
    public static string ResourceText202() {
        return GetResourceManager().GetString(StringPool.GetString(313791202), akge);
    }
    public static string ResourceText208() {
        return GetResourceManager().GetString(StringPool.GetString(313791208), akge);
    }
    public static string ResourceText209() {
        return GetResourceManager().GetString(StringPool.GetString(313791209), akge);
    }
    public static string ResourceText211() {
        return GetResourceManager().GetString(StringPool.GetString(313791211), akge);
    }
    public static string ResourceText212() {
        // ResourceText212 passes 313791212, while LocalizedString212 would pass 313790212. The
        // same suffix in the two sets never gives the same id.
        return GetResourceManager().GetString(StringPool.GetString(313791212), akge);
    }
    public static string ResourceText223() {
        return GetResourceManager().GetString(StringPool.GetString(313791223), akge);
    }
    public static string ResourceText225() {
        return GetResourceManager().GetString(StringPool.GetString(313791225), akge);
    }
    public static string ResourceText230() {
        return GetResourceManager().GetString(StringPool.GetString(313791230), akge);
    }
    public static string ResourceText231() {
        return GetResourceManager().GetString(StringPool.GetString(313791231), akge);
    }
    public static string ResourceText233() {
        return GetResourceManager().GetString(StringPool.GetString(313791233), akge);
    }
    public static string ResourceText234() {
        return GetResourceManager().GetString(StringPool.GetString(313791234), akge);
    }
    public static string ResourceText237() {
        return GetResourceManager().GetString(StringPool.GetString(313791237), akge);
    }
    public static string ResourceText240() {
        return GetResourceManager().GetString(StringPool.GetString(313791240), akge);
    }
    public static string ResourceText241() {
        return GetResourceManager().GetString(StringPool.GetString(313791241), akge);
    }
    public static string ResourceText242() {
        return GetResourceManager().GetString(StringPool.GetString(313791242), akge);
    }
    public static string ResourceText243() {
        return GetResourceManager().GetString(StringPool.GetString(313791243), akge);
    }
    public static string ResourceText244() {
        return GetResourceManager().GetString(StringPool.GetString(313791244), akge);
    }
    public static string ResourceText245() {
        return GetResourceManager().GetString(StringPool.GetString(313791245), akge);
    }
    public static string ResourceText246() {
        return GetResourceManager().GetString(StringPool.GetString(313791246), akge);
    }
    public static string ResourceText247() {
        return GetResourceManager().GetString(StringPool.GetString(313791247), akge);
    }
    public static string ResourceText248() {
        return GetResourceManager().GetString(StringPool.GetString(313791248), akge);
    }
    public static string ResourceText250() {
        return GetResourceManager().GetString(StringPool.GetString(313791250), akge);
    }
    public static string ResourceText252() {
        return GetResourceManager().GetString(StringPool.GetString(313791252), akge);
    }
    public static string ResourceText254() {
        return GetResourceManager().GetString(StringPool.GetString(313791254), akge);
    }
    public static string ResourceText255() {
        return GetResourceManager().GetString(StringPool.GetString(313791255), akge);
    }
    public static string ResourceText256() {
        return GetResourceManager().GetString(StringPool.GetString(313791256), akge);
    }
    public static string ResourceText257() {
        return GetResourceManager().GetString(StringPool.GetString(313791257), akge);
    }
    public static string ResourceText258() {
        return GetResourceManager().GetString(StringPool.GetString(313791258), akge);
    }
    public static string ResourceText259() {
        return GetResourceManager().GetString(StringPool.GetString(313791259), akge);
    }
    public static string ResourceText261() {
        return GetResourceManager().GetString(StringPool.GetString(313791261), akge);
    }
    public static string ResourceText263() {
        return GetResourceManager().GetString(StringPool.GetString(313791263), akge);
    }
    public static string ResourceText264() {
        return GetResourceManager().GetString(StringPool.GetString(313791264), akge);
    }
    public static string ResourceText266() {
        return GetResourceManager().GetString(StringPool.GetString(313791266), akge);
    }
    public static string ResourceText267() {
        return GetResourceManager().GetString(StringPool.GetString(313791267), akge);
    }
    public static string ResourceText269() {
        return GetResourceManager().GetString(StringPool.GetString(313791269), akge);
    }
    public static string ResourceText270() {
        return GetResourceManager().GetString(StringPool.GetString(313791270), akge);
    }
    public static string ResourceText274() {
        return GetResourceManager().GetString(StringPool.GetString(313791274), akge);
    }
    public static string ResourceText276() {
        return GetResourceManager().GetString(StringPool.GetString(313791276), akge);
    }
    public static string ResourceText279() {
        return GetResourceManager().GetString(StringPool.GetString(313791279), akge);
    }
    public static string ResourceText290() {
        return GetResourceManager().GetString(StringPool.GetString(313791290), akge);
    }
    public static string ResourceText294() {
        return GetResourceManager().GetString(StringPool.GetString(313791294), akge);
    }
    public static string ResourceText295() {
        return GetResourceManager().GetString(StringPool.GetString(313791295), akge);
    }
    public static string ResourceText300() {
        return GetResourceManager().GetString(StringPool.GetString(313791300), akge);
    }
    public static string ResourceText303() {
        return GetResourceManager().GetString(StringPool.GetString(313791303), akge);
    }
    public static string ResourceText304() {
        return GetResourceManager().GetString(StringPool.GetString(313791304), akge);
    }
    public static string ResourceText307() {
        return GetResourceManager().GetString(StringPool.GetString(313791307), akge);
    }
    public static string ResourceText308() {
        return GetResourceManager().GetString(StringPool.GetString(313791308), akge);
    }
    public static string ResourceText312() {
        return GetResourceManager().GetString(StringPool.GetString(313791312), akge);
    }
    public static string ResourceText315() {
        return GetResourceManager().GetString(StringPool.GetString(313791315), akge);
    }
    public static string ResourceText317() {
        return GetResourceManager().GetString(StringPool.GetString(313791317), akge);
    }
    public static string ResourceText318() {
        return GetResourceManager().GetString(StringPool.GetString(313791318), akge);
    }
    public static string ResourceText319() {
        return GetResourceManager().GetString(StringPool.GetString(313791319), akge);
    }
    public static string ResourceText320() {
        return GetResourceManager().GetString(StringPool.GetString(313791320), akge);
    }
    public static string ResourceText321() {
        return GetResourceManager().GetString(StringPool.GetString(313791321), akge);
    }
    public static string ResourceText324() {
        return GetResourceManager().GetString(StringPool.GetString(313791324), akge);
    }
    public static string ResourceText325() {
        return GetResourceManager().GetString(StringPool.GetString(313791325), akge);
    }
    public static string ResourceText326() {
        return GetResourceManager().GetString(StringPool.GetString(313791326), akge);
    }
    public static string ResourceText327() {
        return GetResourceManager().GetString(StringPool.GetString(313791327), akge);
    }
    public static string ResourceText328() {
        return GetResourceManager().GetString(StringPool.GetString(313791328), akge);
    }
    public static string ResourceText329() {
        return GetResourceManager().GetString(StringPool.GetString(313791329), akge);
    }
    public static string ResourceText330() {
        // ResourceText330 passes 313791330, the top of this set. The two sets span 313790001 to
        // 313790322 and 313791003 to 313791330 and share no id.
        return GetResourceManager().GetString(StringPool.GetString(313791330), akge);
    }
}
