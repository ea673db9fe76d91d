/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
internal sealed partial class ResourceStrings {
    
    public static string GetString001() {
        return GetResourceManager().GetString(StringPool.GetString(313716616), akge);
    }
    
    public static string GetString002() {
        return GetResourceManager().GetString(StringPool.GetString(313714813), akge);
    }
    
    public static string GetString003() {
        return GetResourceManager().GetString(StringPool.GetString(313714794), akge);
    }
    
    public static string GetString004() {
        return GetResourceManager().GetString(StringPool.GetString(313714761), akge);
    }
    
    public static string GetString005() {
        return GetResourceManager().GetString(StringPool.GetString(313714741), akge);
    }
    
    public static string GetString006() {
        return GetResourceManager().GetString(StringPool.GetString(313714717), akge);
    }
    
    public static string GetString007() {
        return GetResourceManager().GetString(StringPool.GetString(313714700), akge);
    }
    
    public static string GetString008() {
        return GetResourceManager().GetString(StringPool.GetString(313714939), akge);
    }
    
    public static string GetString009() {
        return GetResourceManager().GetString(StringPool.GetString(313714927), akge);
    }
    
    public static string GetString010() {
        return GetResourceManager().GetString(StringPool.GetString(313714900), akge);
    }
    
    public static string GetString011() {
        return GetResourceManager().GetString(StringPool.GetString(313714870), akge);
    }
    
    public static string GetString012() {
        return GetResourceManager().GetString(StringPool.GetString(313714848), akge);
    }
    
    public static string GetString013() {
        return GetResourceManager().GetString(StringPool.GetString(313714839), akge);
    }
    
    public static string GetString014() {
        return GetResourceManager().GetString(StringPool.GetString(313714822), akge);
    }
    
    public static string GetString015() {
        return GetResourceManager().GetString(StringPool.GetString(313715047), akge);
    }
    
    public static string GetString016() {
        return GetResourceManager().GetString(StringPool.GetString(313715018), akge);
    }
    
    public static string GetString017() {
        return GetResourceManager().GetString(StringPool.GetString(313714993), akge);
    }
    
    public static string GetString018() {
        return GetResourceManager().GetString(StringPool.GetString(313714969), akge);
    }
    
    public static string GetString019() {
        return GetResourceManager().GetString(StringPool.GetString(313714947), akge);
    }
    
    public static string GetString020() {
        return GetResourceManager().GetString(StringPool.GetString(313715153), akge);
    }
    
    public static string GetString021() {
        return GetResourceManager().GetString(StringPool.GetString(313715137), akge);
    }
    
    public static string GetString022() {
        return GetResourceManager().GetString(StringPool.GetString(313715114), akge);
    }
    
    public static string GetString023() {
        return GetResourceManager().GetString(StringPool.GetString(313715090), akge);
    }
    
    public static string GetString024() {
        return GetResourceManager().GetString(StringPool.GetString(313715318), akge);
    }
    
    public static string GetString025() {
        return GetResourceManager().GetString(StringPool.GetString(313715296), akge);
    }
    
    public static string GetString026() {
        return GetResourceManager().GetString(StringPool.GetString(313715286), akge);
    }
    
    public static string GetString027() {
        return GetResourceManager().GetString(StringPool.GetString(313715264), akge);
    }
    
    public static string GetString028() {
        return GetResourceManager().GetString(StringPool.GetString(313715238), akge);
    }
    
    public static string GetString029() {
        return GetResourceManager().GetString(StringPool.GetString(313715216), akge);
    }
    
    public static string GetString030() {
        return GetResourceManager().GetString(StringPool.GetString(313715446), akge);
    }
    
    public static string GetString031() {
        return GetResourceManager().GetString(StringPool.GetString(313715428), akge);
    }
    
    public static string GetString032() {
        return GetResourceManager().GetString(StringPool.GetString(313715406), akge);
    }
    
    public static string GetString033() {
        return GetResourceManager().GetString(StringPool.GetString(313715388), akge);
    }
    
    public static string GetString034() {
        return GetResourceManager().GetString(StringPool.GetString(313715366), akge);
    }
    
    public static string GetString035() {
        return GetResourceManager().GetString(StringPool.GetString(313715340), akge);
    }
    
    public static string GetString036() {
        return GetResourceManager().GetString(StringPool.GetString(313715563), akge);
    }
    
    public static string GetString037() {
        return GetResourceManager().GetString(StringPool.GetString(313715536), akge);
    }
    
    public static string GetString038() {
        return GetResourceManager().GetString(StringPool.GetString(313715509), akge);
    }
    
    public static string GetString039() {
        return GetResourceManager().GetString(StringPool.GetString(313715483), akge);
    }
    
    public static string GetString040() {
        return GetResourceManager().GetString(StringPool.GetString(313715471), akge);
    }
    
    public static string GetString041() {
        return GetResourceManager().GetString(StringPool.GetString(313715704), akge);
    }
    
    public static string GetString042() {
        return GetResourceManager().GetString(StringPool.GetString(313715672), akge);
    }
    
    public static string GetString043() {
        return GetResourceManager().GetString(StringPool.GetString(313715658), akge);
    }
    
    public static string GetString044() {
        return GetResourceManager().GetString(StringPool.GetString(313715640), akge);
    }
    
    public static string GetString045() {
        return GetResourceManager().GetString(StringPool.GetString(313715618), akge);
    }
    
    public static string GetString046() {
        return GetResourceManager().GetString(StringPool.GetString(313715605), akge);
    }
    
    public static string GetString047() {
        return GetResourceManager().GetString(StringPool.GetString(313732567), akge);
    }
    
    public static string GetString048() {
        return GetResourceManager().GetString(StringPool.GetString(313715586), akge);
    }
    
    public static string GetString049() {
        return GetResourceManager().GetString(StringPool.GetString(313713775), akge);
    }
    
    public static string GetString050() {
        return GetResourceManager().GetString(StringPool.GetString(313713752), akge);
    }
    
    public static string GetString051() {
        return GetResourceManager().GetString(StringPool.GetString(313713730), akge);
    }
    
    public static string GetString052() {
        return GetResourceManager().GetString(StringPool.GetString(313713716), akge);
    }
    
    public static string GetString053() {
        return GetResourceManager().GetString(StringPool.GetString(313713703), akge);
    }
    
    public static string GetString054() {
        return GetResourceManager().GetString(StringPool.GetString(313713682), akge);
    }
    
    public static string GetString055() {
        return GetResourceManager().GetString(StringPool.GetString(313713917), akge);
    }
    
    public static string GetString056() {
        return GetResourceManager().GetString(StringPool.GetString(313713900), akge);
    }
    
    public static string GetString057() {
        return GetResourceManager().GetString(StringPool.GetString(313713878), akge);
    }
    
    public static string GetString058() {
        return GetResourceManager().GetString(StringPool.GetString(313713852), akge);
    }
    
    public static string GetString059() {
        return GetResourceManager().GetString(StringPool.GetString(313713842), akge);
    }
    
    public static string GetString060() {
        return GetResourceManager().GetString(StringPool.GetString(313713828), akge);
    }
    
    public static string GetString061() {
        return GetResourceManager().GetString(StringPool.GetString(313713815), akge);
    }
    
    public static string GetString062() {
        return GetResourceManager().GetString(StringPool.GetString(313714037), akge);
    }
    
    public static string GetString063() {
        return GetResourceManager().GetString(StringPool.GetString(313713999), akge);
    }
    
    public static string GetString064() {
        return GetResourceManager().GetString(StringPool.GetString(313713985), akge);
    }
    
    public static string GetString065() {
        return GetResourceManager().GetString(StringPool.GetString(313732550), akge);
    }
    
    public static string GetString066() {
        return GetResourceManager().GetString(StringPool.GetString(313713968), akge);
    }
    
    public static string GetString067() {
        return GetResourceManager().GetString(StringPool.GetString(313713947), akge);
    }
    
    public static string GetString068() {
        return GetResourceManager().GetString(StringPool.GetString(313713923), akge);
    }
    
    public static string GetString069() {
        return GetResourceManager().GetString(StringPool.GetString(313714161), akge);
    }
    
    public static string GetString070() {
        return GetResourceManager().GetString(StringPool.GetString(313714147), akge);
    }
    
    public static string GetString071() {
        return GetResourceManager().GetString(StringPool.GetString(313714129), akge);
    }
    
    public static string GetString072() {
        return GetResourceManager().GetString(StringPool.GetString(313714107), akge);
    }
    
    public static string GetString073() {
        return GetResourceManager().GetString(StringPool.GetString(313772218), akge);
    }
    
    public static string GetString074() {
        return GetResourceManager().GetString(StringPool.GetString(313714087), akge);
    }
    
    public static string GetString075() {
        return GetResourceManager().GetString(StringPool.GetString(313714071), akge);
    }
    
    public static string GetString076() {
        return GetResourceManager().GetString(StringPool.GetString(313714300), akge);
    }
    
    public static string GetString077() {
        return GetResourceManager().GetString(StringPool.GetString(313714282), akge);
    }
    
    public static string GetString078() {
        return GetResourceManager().GetString(StringPool.GetString(313732493), akge);
    }
    
    public static string GetString079() {
        return GetResourceManager().GetString(StringPool.GetString(313714254), akge);
    }
    
    public static string GetString080() {
        return GetResourceManager().GetString(StringPool.GetString(313714226), akge);
    }
    
    public static string GetString081() {
        return GetResourceManager().GetString(StringPool.GetString(313714206), akge);
    }
    
    public static string GetString082() {
        return GetResourceManager().GetString(StringPool.GetString(313714197), akge);
    }
    
    public static string GetString083() {
        return GetResourceManager().GetString(StringPool.GetString(313714428), akge);
    }
    
    public static string GetString084() {
        return GetResourceManager().GetString(StringPool.GetString(313714403), akge);
    }
    
    public static string GetString085() {
        return GetResourceManager().GetString(StringPool.GetString(313714383), akge);
    }
    
    public static string GetString086() {
        return GetResourceManager().GetString(StringPool.GetString(313714360), akge);
    }
    
    public static string GetString087() {
        return GetResourceManager().GetString(StringPool.GetString(313714334), akge);
    }
    
    public static string GetString088() {
        return GetResourceManager().GetString(StringPool.GetString(313714305), akge);
    }
    
    public static string GetString089() {
        return GetResourceManager().GetString(StringPool.GetString(313732820), akge);
    }
    
    public static string GetString090() {
        return GetResourceManager().GetString(StringPool.GetString(313714520), akge);
    }
    
    public static string GetString091() {
        return GetResourceManager().GetString(StringPool.GetString(313714505), akge);
    }
    
    public static string GetString092() {
        return GetResourceManager().GetString(StringPool.GetString(313714476), akge);
    }
    
    public static string GetString093() {
        return GetResourceManager().GetString(StringPool.GetString(313714449), akge);
    }
    
    public static string GetString094() {
        return GetResourceManager().GetString(StringPool.GetString(313714684), akge);
    }
    
    public static string GetString095() {
        return GetResourceManager().GetString(StringPool.GetString(313714675), akge);
    }
    
    public static string GetString096() {
        return GetResourceManager().GetString(StringPool.GetString(313714663), akge);
    }
    
    public static string GetString097() {
        return GetResourceManager().GetString(StringPool.GetString(313714634), akge);
    }
    
    public static string GetString098() {
        return GetResourceManager().GetString(StringPool.GetString(313714627), akge);
    }
    
    public static string GetString099() {
        return GetResourceManager().GetString(StringPool.GetString(313714612), akge);
    }
    
    public static string GetString100() {
        return GetResourceManager().GetString(StringPool.GetString(313714590), akge);
    }
    
    public static string GetString101() {
        return GetResourceManager().GetString(StringPool.GetString(313714574), akge);
    }
    
    public static string GetString102() {
        return GetResourceManager().GetString(StringPool.GetString(313712743), akge);
    }
    
    public static string GetString103() {
        return GetResourceManager().GetString(StringPool.GetString(313712710), akge);
    }
    
    public static string GetString104() {
        return GetResourceManager().GetString(StringPool.GetString(313712679), akge);
    }
    
    public static string GetString105() {
        return GetResourceManager().GetString(StringPool.GetString(313712656), akge);
    }
    
    public static string GetString106() {
        return GetResourceManager().GetString(StringPool.GetString(313712889), akge);
    }
    
    public static string GetString107() {
        return GetResourceManager().GetString(StringPool.GetString(313712868), akge);
    }
    
    public static string GetString108() {
        return GetResourceManager().GetString(StringPool.GetString(313712857), akge);
    }
    
    public static string GetString109() {
        return GetResourceManager().GetString(StringPool.GetString(313712835), akge);
    }
    
    public static string GetString110() {
        return GetResourceManager().GetString(StringPool.GetString(313712812), akge);
    }
    
    public static string GetString111() {
        return GetResourceManager().GetString(StringPool.GetString(313712793), akge);
    }
    
    public static string GetString112() {
        return GetResourceManager().GetString(StringPool.GetString(313713022), akge);
    }
    
    public static string GetString113() {
        return GetResourceManager().GetString(StringPool.GetString(313713006), akge);
    }
    
    public static string GetString114() {
        return GetResourceManager().GetString(StringPool.GetString(313712983), akge);
    }
    
    public static string GetString115() {
        return GetResourceManager().GetString(StringPool.GetString(313712961), akge);
    }
    
    public static string GetString116() {
        return GetResourceManager().GetString(StringPool.GetString(313712928), akge);
    }
    
    public static string GetString117() {
        return GetResourceManager().GetString(StringPool.GetString(313712906), akge);
    }
    
    public static string GetString118() {
        return GetResourceManager().GetString(StringPool.GetString(313713136), akge);
    }
    
    public static string GetString119() {
        return GetResourceManager().GetString(StringPool.GetString(313713110), akge);
    }
    
    public static string GetString120() {
        return GetResourceManager().GetString(StringPool.GetString(313713080), akge);
    }
    
    public static string GetString121() {
        return GetResourceManager().GetString(StringPool.GetString(313713061), akge);
    }
    
    public static string GetString122() {
        return GetResourceManager().GetString(StringPool.GetString(313713038), akge);
    }
    
    public static string GetString123() {
        return GetResourceManager().GetString(StringPool.GetString(313713266), akge);
    }
    
    public static string GetString124() {
        return GetResourceManager().GetString(StringPool.GetString(313713242), akge);
    }
    
    public static string GetString125() {
        return GetResourceManager().GetString(StringPool.GetString(313713214), akge);
    }
    
    public static string GetString126() {
        return GetResourceManager().GetString(StringPool.GetString(313713184), akge);
    }
    
    public static string GetString127() {
        return GetResourceManager().GetString(StringPool.GetString(313713406), akge);
    }
    
    public static string GetString128() {
        return GetResourceManager().GetString(StringPool.GetString(313713376), akge);
    }
    
    public static string GetString129() {
        return GetResourceManager().GetString(StringPool.GetString(313713342), akge);
    }
    
    public static string GetString130() {
        return GetResourceManager().GetString(StringPool.GetString(313713304), akge);
    }
    
    public static string GetString131() {
        return GetResourceManager().GetString(StringPool.GetString(313713518), akge);
    }
    
    public static string GetString132() {
        return GetResourceManager().GetString(StringPool.GetString(313713497), akge);
    }
    
    public static string GetString133() {
        return GetResourceManager().GetString(StringPool.GetString(313713468), akge);
    }
    
    public static string GetString134() {
        return GetResourceManager().GetString(StringPool.GetString(313713450), akge);
    }
    
    public static string GetString135() {
        return GetResourceManager().GetString(StringPool.GetString(313713428), akge);
    }
    
    public static string GetString136() {
        return GetResourceManager().GetString(StringPool.GetString(313713656), akge);
    }
    
    public static string GetString137() {
        return GetResourceManager().GetString(StringPool.GetString(313713630), akge);
    }
    
    public static string GetString138() {
        return GetResourceManager().GetString(StringPool.GetString(313713604), akge);
    }
    
    public static string GetString139() {
        return GetResourceManager().GetString(StringPool.GetString(313713577), akge);
    }
    
    public static string GetString140() {
        return GetResourceManager().GetString(StringPool.GetString(313713562), akge);
    }
    
    public static string GetString141() {
        return GetResourceManager().GetString(StringPool.GetString(313719935), akge);
    }
    
    public static string GetString142() {
        return GetResourceManager().GetString(StringPool.GetString(313719905), akge);
    }
    
    public static string GetString143() {
        return GetResourceManager().GetString(StringPool.GetString(313719862), akge);
    }
    
    public static string GetString144() {
        return GetResourceManager().GetString(StringPool.GetString(313719846), akge);
    }
    
    public static string GetString145() {
        return GetResourceManager().GetString(StringPool.GetString(313719815), akge);
    }
    
    public static string GetString146() {
        return GetResourceManager().GetString(StringPool.GetString(313729644), akge);
    }
    
    public static string GetString147() {
        return GetResourceManager().GetString(StringPool.GetString(313720055), akge);
    }
    
    public static string GetString148() {
        return GetResourceManager().GetString(StringPool.GetString(313720032), akge);
    }
    
    public static string GetString149() {
        return GetResourceManager().GetString(StringPool.GetString(313720002), akge);
    }
    
    public static string GetString150() {
        return GetResourceManager().GetString(StringPool.GetString(313719968), akge);
    }
    
    public static string GetString151() {
        return GetResourceManager().GetString(StringPool.GetString(313719945), akge);
    }
    
    public static string GetString152() {
        return GetResourceManager().GetString(StringPool.GetString(313720170), akge);
    }
    
    public static string GetString153() {
        return GetResourceManager().GetString(StringPool.GetString(313732793), akge);
    }
    
    public static string GetString154() {
        return GetResourceManager().GetString(StringPool.GetString(313783035), akge);
    }
    
    public static string GetString155() {
        return GetResourceManager().GetString(StringPool.GetString(313720145), akge);
    }
    
    public static string GetString156() {
        return GetResourceManager().GetString(StringPool.GetString(313720110), akge);
    }
    
    public static string GetString157() {
        return GetResourceManager().GetString(StringPool.GetString(313720084), akge);
    }
    
    public static string GetString158() {
        return GetResourceManager().GetString(StringPool.GetString(313720318), akge);
    }
    
    public static string GetString159() {
        return GetResourceManager().GetString(StringPool.GetString(313720290), akge);
    }
    
    public static string GetString160() {
        return GetResourceManager().GetString(StringPool.GetString(313720266), akge);
    }
    
    public static string GetString161() {
        return GetResourceManager().GetString(StringPool.GetString(313720252), akge);
    }
    
    public static string GetString162() {
        return GetResourceManager().GetString(StringPool.GetString(313780328), akge);
    }
    
    public static string GetString163() {
        return GetResourceManager().GetString(StringPool.GetString(313720212), akge);
    }
    
    public static string GetString164() {
        return GetResourceManager().GetString(StringPool.GetString(313720199), akge);
    }
    
    public static string GetString165() {
        return GetResourceManager().GetString(StringPool.GetString(313720439), akge);
    }
    
    public static string GetString166() {
        return GetResourceManager().GetString(StringPool.GetString(313720410), akge);
    }
    
    public static string GetString167() {
        return GetResourceManager().GetString(StringPool.GetString(313720390), akge);
    }
    
    public static string GetString168() {
        return GetResourceManager().GetString(StringPool.GetString(313720366), akge);
    }
    
    public static string GetString169() {
        return GetResourceManager().GetString(StringPool.GetString(313720326), akge);
    }
    
    public static string GetString170() {
        return GetResourceManager().GetString(StringPool.GetString(313720547), akge);
    }
    
    public static string GetString171() {
        return GetResourceManager().GetString(StringPool.GetString(313720522), akge);
    }
    
    public static string GetString172() {
        return GetResourceManager().GetString(StringPool.GetString(313720498), akge);
    }
    
    public static string GetString173() {
        return GetResourceManager().GetString(StringPool.GetString(313720469), akge);
    }
    
    public static string GetString174() {
        return GetResourceManager().GetString(StringPool.GetString(313720680), akge);
    }
    
    public static string GetString175() {
        return GetResourceManager().GetString(StringPool.GetString(313720659), akge);
    }
    
    public static string GetString176() {
        return GetResourceManager().GetString(StringPool.GetString(313720641), akge);
    }
    
    public static string GetString177() {
        return GetResourceManager().GetString(StringPool.GetString(313720619), akge);
    }
    
    public static string GetString178() {
        return GetResourceManager().GetString(StringPool.GetString(313720599), akge);
    }
    
    public static string GetString179() {
        return GetResourceManager().GetString(StringPool.GetString(313732924), akge);
    }
    
    public static string GetString180() {
        return GetResourceManager().GetString(StringPool.GetString(313720582), akge);
    }
    
    public static string GetString181() {
        return GetResourceManager().GetString(StringPool.GetString(313720811), akge);
    }
    
    public static string GetString182() {
        return GetResourceManager().GetString(StringPool.GetString(313720776), akge);
    }
    
    public static string GetString183() {
        return GetResourceManager().GetString(StringPool.GetString(313720741), akge);
    }
    
    public static string GetString184() {
        return GetResourceManager().GetString(StringPool.GetString(313720704), akge);
    }
    
    public static string GetString185() {
        return GetResourceManager().GetString(StringPool.GetString(313718879), akge);
    }
    
    public static string GetString186() {
        return GetResourceManager().GetString(StringPool.GetString(313718862), akge);
    }
    
    public static string GetString187() {
        return GetResourceManager().GetString(StringPool.GetString(313718846), akge);
    }
    
    public static string GetString188() {
        return GetResourceManager().GetString(StringPool.GetString(313718810), akge);
    }
    
    public static string GetString189() {
        return GetResourceManager().GetString(StringPool.GetString(313718784), akge);
    }
    
    public static string GetString190() {
        return GetResourceManager().GetString(StringPool.GetString(313719029), akge);
    }
    
    public static string GetString191() {
        return GetResourceManager().GetString(StringPool.GetString(313719014), akge);
    }
    
    public static string GetString192() {
        return GetResourceManager().GetString(StringPool.GetString(313719002), akge);
    }
    
    public static string GetString193() {
        return GetResourceManager().GetString(StringPool.GetString(313718986), akge);
    }
    
    public static string GetString194() {
        return GetResourceManager().GetString(StringPool.GetString(313732902), akge);
    }
    
    public static string GetString195() {
        return GetResourceManager().GetString(StringPool.GetString(313718973), akge);
    }
    
    public static string GetString196() {
        return GetResourceManager().GetString(StringPool.GetString(313718953), akge);
    }
    
    public static string GetString197() {
        return GetResourceManager().GetString(StringPool.GetString(313718924), akge);
    }
    
    public static string GetString198() {
        return GetResourceManager().GetString(StringPool.GetString(313719144), akge);
    }
    
    public static string GetString199() {
        return GetResourceManager().GetString(StringPool.GetString(313719088), akge);
    }
    
    public static string GetString200() {
        return GetResourceManager().GetString(StringPool.GetString(313719061), akge);
    }
    
    public static string GetString201() {
        return GetResourceManager().GetString(StringPool.GetString(313719290), akge);
    }
    
    public static string GetString202() {
        return GetResourceManager().GetString(StringPool.GetString(313719277), akge);
    }
    
    public static string GetString203() {
        return GetResourceManager().GetString(StringPool.GetString(313719240), akge);
    }
    
    public static string GetString204() {
        return GetResourceManager().GetString(StringPool.GetString(313719203), akge);
    }
    
    public static string GetString205() {
        return GetResourceManager().GetString(StringPool.GetString(313719185), akge);
    }
    
    public static string GetString206() {
        return GetResourceManager().GetString(StringPool.GetString(313719421), akge);
    }
    
    public static string GetString207() {
        return GetResourceManager().GetString(StringPool.GetString(313719401), akge);
    }
    
    public static string GetString208() {
        return GetResourceManager().GetString(StringPool.GetString(313719389), akge);
    }
    
    public static string GetString209() {
        return GetResourceManager().GetString(StringPool.GetString(313719368), akge);
    }
    
    public static string GetString210() {
        return GetResourceManager().GetString(StringPool.GetString(313719348), akge);
    }
    
    public static string GetString211() {
        return GetResourceManager().GetString(StringPool.GetString(313719332), akge);
    }
    
    public static string GetString212() {
        return GetResourceManager().GetString(StringPool.GetString(313719320), akge);
    }
    
    public static string GetString213() {
        return GetResourceManager().GetString(StringPool.GetString(313719300), akge);
    }
    
    public static string GetString214() {
        return GetResourceManager().GetString(StringPool.GetString(313719540), akge);
    }
    
    public static string GetString215() {
        return GetResourceManager().GetString(StringPool.GetString(313719500), akge);
    }
    
    public static string GetString216() {
        return GetResourceManager().GetString(StringPool.GetString(313719465), akge);
    }
    
    public static string GetString217() {
        return GetResourceManager().GetString(StringPool.GetString(313719429), akge);
    }
    
    public static string GetString218() {
        return GetResourceManager().GetString(StringPool.GetString(313719668), akge);
    }
    
    public static string GetString219() {
        return GetResourceManager().GetString(StringPool.GetString(313719649), akge);
    }
    
    public static string GetString220() {
        return GetResourceManager().GetString(StringPool.GetString(313719620), akge);
    }
    
    public static string GetString221() {
        return GetResourceManager().GetString(StringPool.GetString(313719597), akge);
    }
    
    public static string GetString222() {
        return GetResourceManager().GetString(StringPool.GetString(313719574), akge);
    }
    
    public static string GetString223() {
        return GetResourceManager().GetString(StringPool.GetString(313719557), akge);
    }
    
    public static string GetString224() {
        return GetResourceManager().GetString(StringPool.GetString(313719801), akge);
    }
    
    public static string GetString225() {
        return GetResourceManager().GetString(StringPool.GetString(313719780), akge);
    }
    
    public static string GetString226() {
        return GetResourceManager().GetString(StringPool.GetString(313719770), akge);
    }
    
    public static string GetString227() {
        return GetResourceManager().GetString(StringPool.GetString(313719757), akge);
    }
    
    public static string GetString228() {
        return GetResourceManager().GetString(StringPool.GetString(313719731), akge);
    }
    
    public static string GetString229() {
        return GetResourceManager().GetString(StringPool.GetString(313719715), akge);
    }
    
    public static string GetString230() {
        return GetResourceManager().GetString(StringPool.GetString(313719703), akge);
    }
    
    public static string GetString231() {
        return GetResourceManager().GetString(StringPool.GetString(313719683), akge);
    }
    
    public static string GetString232() {
        return GetResourceManager().GetString(StringPool.GetString(313717875), akge);
    }
    
    public static string GetString233() {
        return GetResourceManager().GetString(StringPool.GetString(313717863), akge);
    }
    
    public static string GetString234() {
        return GetResourceManager().GetString(StringPool.GetString(313717843), akge);
    }
    
    public static string GetString235() {
        return GetResourceManager().GetString(StringPool.GetString(313717828), akge);
    }
    
    public static string GetString236() {
        return GetResourceManager().GetString(StringPool.GetString(313717797), akge);
    }
    
    public static string GetString237() {
        return GetResourceManager().GetString(StringPool.GetString(313718014), akge);
    }
    
    public static string GetString238() {
        return GetResourceManager().GetString(StringPool.GetString(313717993), akge);
    }
    
    public static string GetString239() {
        return GetResourceManager().GetString(StringPool.GetString(313717951), akge);
    }
    
    public static string GetString240() {
        return GetResourceManager().GetString(StringPool.GetString(313717905), akge);
    }
    
    public static string GetString241() {
        return GetResourceManager().GetString(StringPool.GetString(313718136), akge);
    }
    
    public static string GetString242() {
        return GetResourceManager().GetString(StringPool.GetString(313718111), akge);
    }
    
    public static string GetString243() {
        return GetResourceManager().GetString(StringPool.GetString(313718080), akge);
    }
    
    public static string GetString244() {
        return GetResourceManager().GetString(StringPool.GetString(313718049), akge);
    }
    
    public static string GetString245() {
        return GetResourceManager().GetString(StringPool.GetString(313718028), akge);
    }
    
    public static string GetString246() {
        return GetResourceManager().GetString(StringPool.GetString(313718265), akge);
    }
    
    public static string GetString247() {
        return GetResourceManager().GetString(StringPool.GetString(313718245), akge);
    }
    
    public static string GetString248() {
        return GetResourceManager().GetString(StringPool.GetString(313718219), akge);
    }
    
    public static string GetString249() {
        return GetResourceManager().GetString(StringPool.GetString(313718200), akge);
    }
    
    public static string GetString250() {
        return GetResourceManager().GetString(StringPool.GetString(313718179), akge);
    }
    
    public static string GetString251() {
        return GetResourceManager().GetString(StringPool.GetString(313718165), akge);
    }
    
    public static string GetString252() {
        return GetResourceManager().GetString(StringPool.GetString(313718144), akge);
    }
    
    public static string GetString253() {
        return GetResourceManager().GetString(StringPool.GetString(313718381), akge);
    }
    
    public static string GetString254() {
        return GetResourceManager().GetString(StringPool.GetString(313718352), akge);
    }
    
    public static string GetString255() {
        return GetResourceManager().GetString(StringPool.GetString(313718323), akge);
    }
    
    public static string GetString256() {
        return GetResourceManager().GetString(StringPool.GetString(313718298), akge);
    }
    
    public static string GetString257() {
        return GetResourceManager().GetString(StringPool.GetString(313718280), akge);
    }
    
    public static string GetString258() {
        return GetResourceManager().GetString(StringPool.GetString(313718516), akge);
    }
    
    public static string GetString259() {
        return GetResourceManager().GetString(StringPool.GetString(313718490), akge);
    }
    
    public static string GetString260() {
        return GetResourceManager().GetString(StringPool.GetString(313718478), akge);
    }
}
