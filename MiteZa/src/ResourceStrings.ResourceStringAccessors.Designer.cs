internal sealed partial class ResourceStrings {

    public static string ResourceString001()
    {
        return GetResourceManager().GetString(StringPool.GetString(313738208), akge);
    }

    public static string ResourceString002()
    {
        return GetResourceManager().GetString(StringPool.GetString(313738158), akge);
    }

    public static string ResourceString003()
    {
        return GetResourceManager().GetString(StringPool.GetString(313738120), akge);
    }

    public static string ResourceString004()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744499), akge);
    }

    public static string ResourceString005()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744468), akge);
    }

    public static string ResourceString006()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744453), akge);
    }

    public static string ResourceString007()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744430), akge);
    }

    public static string ResourceString008()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744419), akge);
    }

    public static string ResourceString009()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744401), akge);
    }

    public static string ResourceString010()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744635), akge);
    }

    public static string ResourceString011()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744617), akge);
    }

    public static string ResourceString012()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744591), akge);
    }

    public static string ResourceString013()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744570), akge);
    }

    public static string ResourceString014()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744549), akge);
    }

    public static string ResourceString015()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744535), akge);
    }

    public static string ResourceString016()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744764), akge);
    }

    public static string ResourceString017()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744753), akge);
    }

    public static string ResourceString018()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744724), akge);
    }

    public static string ResourceString019()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744699), akge);
    }

    public static string ResourceString020()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744674), akge);
    }

    public static string ResourceString021()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744894), akge);
    }

    public static string ResourceString022()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744854), akge);
    }

    public static string ResourceString023()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744837), akge);
    }

    public static string ResourceString024()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744812), akge);
    }

    public static string ResourceString025()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744792), akge);
    }

    public static string ResourceString026()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744768), akge);
    }

    public static string ResourceString027()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745001), akge);
    }

    public static string ResourceString028()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744970), akge);
    }

    public static string ResourceString029()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744944), akge);
    }

    public static string ResourceString030()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744922), akge);
    }

    public static string ResourceString031()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745147), akge);
    }

    public static string ResourceString032()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745113), akge);
    }

    public static string ResourceString033()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745075), akge);
    }

    public static string ResourceString034()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745051), akge);
    }

    public static string ResourceString035()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745275), akge);
    }

    public static string ResourceString036()
    {
        return GetResourceManager().GetString(StringPool.GetString(313720972), akge);
    }

    public static string ResourceString037()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745250), akge);
    }

    public static string ResourceString038()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745229), akge);
    }

    public static string ResourceString039()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745206), akge);
    }

    public static string ResourceString040()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745191), akge);
    }

    public static string ResourceString041()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745174), akge);
    }

    public static string ResourceString042()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745155), akge);
    }

    public static string ResourceString043()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745384), akge);
    }

    public static string ResourceString044()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745375), akge);
    }

    public static string ResourceString045()
    {
        return GetResourceManager().GetString(StringPool.GetString(313729235), akge);
    }

    public static string ResourceString046()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745354), akge);
    }

    public static string ResourceString047()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745334), akge);
    }

    public static string ResourceString048()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745306), akge);
    }

    public static string ResourceString049()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743482), akge);
    }

    public static string ResourceString050()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743460), akge);
    }

    public static string ResourceString051()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743434), akge);
    }

    public static string ResourceString052()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743405), akge);
    }

    public static string ResourceString053()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743368), akge);
    }

    public static string ResourceString054()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743605), akge);
    }

    public static string ResourceString055()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743577), akge);
    }

    public static string ResourceString056()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743562), akge);
    }

    public static string ResourceString057()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743544), akge);
    }

    public static string ResourceString058()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743527), akge);
    }

    public static string ResourceString059()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743508), akge);
    }

    public static string ResourceString060()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743733), akge);
    }

    public static string ResourceString061()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743706), akge);
    }

    public static string ResourceString062()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743684), akge);
    }

    public static string ResourceString063()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743659), akge);
    }

    public static string ResourceString064()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743619), akge);
    }

    public static string ResourceString065()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743856), akge);
    }

    public static string ResourceString066()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743839), akge);
    }

    public static string ResourceString067()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743827), akge);
    }

    public static string ResourceString068()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743811), akge);
    }

    public static string ResourceString069()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743791), akge);
    }

    public static string ResourceString070()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743778), akge);
    }

    public static string ResourceString071()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743765), akge);
    }

    public static string ResourceString072()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743998), akge);
    }

    public static string ResourceString073()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743981), akge);
    }

    public static string ResourceString074()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743961), akge);
    }

    public static string ResourceString075()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743943), akge);
    }

    public static string ResourceString076()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743929), akge);
    }

    public static string ResourceString077()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743903), akge);
    }

    public static string ResourceString078()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743878), akge);
    }

    public static string ResourceString079()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744111), akge);
    }

    public static string ResourceString080()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744089), akge);
    }

    public static string ResourceString081()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744063), akge);
    }

    public static string ResourceString082()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744032), akge);
    }

    public static string ResourceString083()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744007), akge);
    }

    public static string ResourceString084()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744233), akge);
    }

    public static string ResourceString085()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721323), akge);
    }

    public static string ResourceString086()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744207), akge);
    }

    public static string ResourceString087()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744191), akge);
    }

    public static string ResourceString088()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721308), akge);
    }

    public static string ResourceString089()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744167), akge);
    }

    public static string ResourceString090()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744138), akge);
    }

    public static string ResourceString091()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744368), akge);
    }

    public static string ResourceString092()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744348), akge);
    }

    public static string ResourceString093()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744323), akge);
    }

    public static string ResourceString094()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721263), akge);
    }

    public static string ResourceString095()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744291), akge);
    }

    public static string ResourceString096()
    {
        return GetResourceManager().GetString(StringPool.GetString(313744259), akge);
    }

    public static string ResourceString097()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742445), akge);
    }

    public static string ResourceString098()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742410), akge);
    }

    public static string ResourceString099()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742395), akge);
    }

    public static string ResourceString100()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742371), akge);
    }

    public static string ResourceString101()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742346), akge);
    }

    public static string ResourceString102()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742588), akge);
    }

    public static string ResourceString103()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742570), akge);
    }

    public static string ResourceString104()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742547), akge);
    }

    public static string ResourceString105()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742516), akge);
    }

    public static string ResourceString106()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742496), akge);
    }

    public static string ResourceString107()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742484), akge);
    }

    public static string ResourceString108()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742466), akge);
    }

    public static string ResourceString109()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742694), akge);
    }

    public static string ResourceString110()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742680), akge);
    }

    public static string ResourceString111()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742655), akge);
    }

    public static string ResourceString112()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742620), akge);
    }

    public static string ResourceString113()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721217), akge);
    }

    public static string ResourceString114()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742598), akge);
    }

    public static string ResourceString115()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742832), akge);
    }

    public static string ResourceString116()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742815), akge);
    }

    public static string ResourceString117()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742798), akge);
    }

    public static string ResourceString118()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742777), akge);
    }

    public static string ResourceString119()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742752), akge);
    }

    public static string ResourceString120()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742726), akge);
    }

    public static string ResourceString121()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742961), akge);
    }

    public static string ResourceString122()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742934), akge);
    }

    public static string ResourceString123()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742908), akge);
    }

    public static string ResourceString124()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742884), akge);
    }

    public static string ResourceString125()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742863), akge);
    }

    public static string ResourceString126()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743094), akge);
    }

    public static string ResourceString127()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743071), akge);
    }

    public static string ResourceString128()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743040), akge);
    }

    public static string ResourceString129()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743018), akge);
    }

    public static string ResourceString130()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742992), akge);
    }

    public static string ResourceString131()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743222), akge);
    }

    public static string ResourceString132()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743194), akge);
    }

    public static string ResourceString133()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743167), akge);
    }

    public static string ResourceString134()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743134), akge);
    }

    public static string ResourceString135()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743106), akge);
    }

    public static string ResourceString136()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743343), akge);
    }

    public static string ResourceString137()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743327), akge);
    }

    public static string ResourceString138()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743308), akge);
    }

    public static string ResourceString139()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743288), akge);
    }

    public static string ResourceString140()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743264), akge);
    }

    public static string ResourceString141()
    {
        return GetResourceManager().GetString(StringPool.GetString(313743242), akge);
    }

    public static string ResourceString142()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741424), akge);
    }

    public static string ResourceString143()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741395), akge);
    }

    public static string ResourceString144()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741377), akge);
    }

    public static string ResourceString145()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741355), akge);
    }

    public static string ResourceString146()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741337), akge);
    }

    public static string ResourceString147()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741315), akge);
    }

    public static string ResourceString148()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741544), akge);
    }

    public static string ResourceString149()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741515), akge);
    }

    public static string ResourceString150()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741495), akge);
    }

    public static string ResourceString151()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741476), akge);
    }

    public static string ResourceString152()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741451), akge);
    }

    public static string ResourceString153()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741694), akge);
    }

    public static string ResourceString154()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741662), akge);
    }

    public static string ResourceString155()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741649), akge);
    }

    public static string ResourceString156()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741616), akge);
    }

    public static string ResourceString157()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741607), akge);
    }

    public static string ResourceString158()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741590), akge);
    }

    public static string ResourceString159()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741821), akge);
    }

    public static string ResourceString160()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741788), akge);
    }

    public static string ResourceString161()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741767), akge);
    }

    public static string ResourceString162()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741734), akge);
    }

    public static string ResourceString163()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741708), akge);
    }

    public static string ResourceString164()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741947), akge);
    }

    public static string ResourceString165()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741922), akge);
    }

    public static string ResourceString166()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741899), akge);
    }

    public static string ResourceString167()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741879), akge);
    }

    public static string ResourceString168()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741858), akge);
    }

    public static string ResourceString169()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741837), akge);
    }

    public static string ResourceString170()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742064), akge);
    }

    public static string ResourceString171()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742036), akge);
    }

    public static string ResourceString172()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742018), akge);
    }

    public static string ResourceString173()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741991), akge);
    }

    public static string ResourceString174()
    {
        return GetResourceManager().GetString(StringPool.GetString(313741965), akge);
    }

    public static string ResourceString175()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742191), akge);
    }

    public static string ResourceString176()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742159), akge);
    }

    public static string ResourceString177()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742133), akge);
    }

    public static string ResourceString178()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742103), akge);
    }

    public static string ResourceString179()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742324), akge);
    }

    public static string ResourceString180()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742306), akge);
    }

    public static string ResourceString181()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742284), akge);
    }

    public static string ResourceString182()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742272), akge);
    }

    public static string ResourceString183()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742253), akge);
    }

    public static string ResourceString184()
    {
        return GetResourceManager().GetString(StringPool.GetString(313742226), akge);
    }

    public static string ResourceString185()
    {
        return GetResourceManager().GetString(StringPool.GetString(313782788), akge);
    }

    public static string ResourceString186()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748593), akge);
    }

    public static string ResourceString187()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748579), akge);
    }

    public static string ResourceString188()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748561), akge);
    }

    public static string ResourceString189()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748522), akge);
    }

    public static string ResourceString190()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748497), akge);
    }

    public static string ResourceString191()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748729), akge);
    }

    public static string ResourceString192()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748713), akge);
    }

    public static string ResourceString193()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721421), akge);
    }

    public static string ResourceString194()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748696), akge);
    }

    public static string ResourceString195()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748663), akge);
    }

    public static string ResourceString196()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748640), akge);
    }

    public static string ResourceString197()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748617), akge);
    }

    public static string ResourceString198()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748856), akge);
    }

    public static string ResourceString199()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748838), akge);
    }

    public static string ResourceString200()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748810), akge);
    }

    public static string ResourceString201()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748793), akge);
    }

    public static string ResourceString202()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748781), akge);
    }

    public static string ResourceString203()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748766), akge);
    }

    public static string ResourceString204()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748754), akge);
    }

    public static string ResourceString205()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748987), akge);
    }

    public static string ResourceString206()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748973), akge);
    }

    public static string ResourceString207()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748943), akge);
    }

    public static string ResourceString208()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748923), akge);
    }

    public static string ResourceString209()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748896), akge);
    }

    public static string ResourceString210()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748872), akge);
    }

    public static string ResourceString211()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749098), akge);
    }

    public static string ResourceString212()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749084), akge);
    }

    public static string ResourceString213()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749046), akge);
    }

    public static string ResourceString214()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749029), akge);
    }

    public static string ResourceString215()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749004), akge);
    }

    public static string ResourceString216()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749243), akge);
    }

    public static string ResourceString217()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749231), akge);
    }

    public static string ResourceString218()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749210), akge);
    }

    public static string ResourceString219()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749183), akge);
    }

    public static string ResourceString220()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749152), akge);
    }

    public static string ResourceString221()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749127), akge);
    }

    public static string ResourceString222()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749359), akge);
    }

    public static string ResourceString223()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749330), akge);
    }

    public static string ResourceString224()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749301), akge);
    }

    public static string ResourceString225()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749275), akge);
    }

    public static string ResourceString226()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749250), akge);
    }

    public static string ResourceString227()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749495), akge);
    }

    public static string ResourceString228()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749472), akge);
    }

    public static string ResourceString229()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749451), akge);
    }

    public static string ResourceString230()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749416), akge);
    }

    public static string ResourceString231()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749398), akge);
    }

    public static string ResourceString232()
    {
        return GetResourceManager().GetString(StringPool.GetString(313749389), akge);
    }

    public static string ResourceString233()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747552), akge);
    }

    public static string ResourceString234()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747531), akge);
    }

    public static string ResourceString235()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747501), akge);
    }

    public static string ResourceString236()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747477), akge);
    }

    public static string ResourceString237()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747463), akge);
    }

    public static string ResourceString238()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747696), akge);
    }

    public static string ResourceString239()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721592), akge);
    }

    public static string ResourceString240()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747675), akge);
    }

    public static string ResourceString241()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747649), akge);
    }

    public static string ResourceString242()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721583), akge);
    }

    public static string ResourceString243()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747631), akge);
    }

    public static string ResourceString244()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747607), akge);
    }

    public static string ResourceString245()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747589), akge);
    }

    public static string ResourceString246()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747825), akge);
    }

    public static string ResourceString247()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747807), akge);
    }

    public static string ResourceString248()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747789), akge);
    }

    public static string ResourceString249()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747771), akge);
    }

    public static string ResourceString250()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747753), akge);
    }

    public static string ResourceString251()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747735), akge);
    }

    public static string ResourceString252()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747960), akge);
    }

    public static string ResourceString253()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747945), akge);
    }

    public static string ResourceString254()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747916), akge);
    }

    public static string ResourceString255()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747887), akge);
    }

    public static string ResourceString256()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747869), akge);
    }

    public static string ResourceString257()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721568), akge);
    }

    public static string ResourceString258()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748089), akge);
    }

    public static string ResourceString259()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748069), akge);
    }

    public static string ResourceString260()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748049), akge);
    }

    public static string ResourceString261()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748028), akge);
    }

    public static string ResourceString262()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748007), akge);
    }

    public static string ResourceString263()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747983), akge);
    }

    public static string ResourceString264()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721552), akge);
    }

    public static string ResourceString265()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748206), akge);
    }

    public static string ResourceString266()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748180), akge);
    }

    public static string ResourceString267()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748156), akge);
    }

    public static string ResourceString268()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748128), akge);
    }

    public static string ResourceString269()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748104), akge);
    }

    public static string ResourceString270()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748336), akge);
    }

    public static string ResourceString271()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748309), akge);
    }

    public static string ResourceString272()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748273), akge);
    }

    public static string ResourceString273()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748244), akge);
    }

    public static string ResourceString274()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748471), akge);
    }

    public static string ResourceString275()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748449), akge);
    }

    public static string ResourceString276()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748412), akge);
    }

    public static string ResourceString277()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721533), akge);
    }

    public static string ResourceString278()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748385), akge);
    }

    public static string ResourceString279()
    {
        return GetResourceManager().GetString(StringPool.GetString(313748358), akge);
    }

    public static string ResourceString280()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746539), akge);
    }

    public static string ResourceString281()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746510), akge);
    }

    public static string ResourceString282()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746483), akge);
    }

    public static string ResourceString283()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746455), akge);
    }

    public static string ResourceString284()
    {
        return GetResourceManager().GetString(StringPool.GetString(313729108), akge);
    }

    public static string ResourceString285()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746678), akge);
    }

    public static string ResourceString286()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746655), akge);
    }

    public static string ResourceString287()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746629), akge);
    }

    public static string ResourceString288()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746603), akge);
    }

    public static string ResourceString289()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746577), akge);
    }

    public static string ResourceString290()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746813), akge);
    }

    public static string ResourceString291()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746785), akge);
    }

    public static string ResourceString292()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746752), akge);
    }

    public static string ResourceString293()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746722), akge);
    }

    public static string ResourceString294()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746940), akge);
    }

    public static string ResourceString295()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746919), akge);
    }

    public static string ResourceString296()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721504), akge);
    }

    public static string ResourceString297()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746893), akge);
    }

    public static string ResourceString298()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746859), akge);
    }

    public static string ResourceString299()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746833), akge);
    }

    public static string ResourceString300()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747059), akge);
    }

    public static string ResourceString301()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747040), akge);
    }

    public static string ResourceString302()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721482), akge);
    }

    public static string ResourceString303()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747025), akge);
    }

    public static string ResourceString304()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747001), akge);
    }

    public static string ResourceString305()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746989), akge);
    }

    public static string ResourceString306()
    {
        return GetResourceManager().GetString(StringPool.GetString(313746969), akge);
    }

    public static string ResourceString307()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747193), akge);
    }

    public static string ResourceString308()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747160), akge);
    }

    public static string ResourceString309()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747134), akge);
    }

    public static string ResourceString310()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747109), akge);
    }

    public static string ResourceString311()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747081), akge);
    }

    public static string ResourceString312()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747308), akge);
    }

    public static string ResourceString313()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747291), akge);
    }

    public static string ResourceString314()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747269), akge);
    }

    public static string ResourceString315()
    {
        return GetResourceManager().GetString(StringPool.GetString(313721691), akge);
    }

    public static string ResourceString316()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747256), akge);
    }

    public static string ResourceString317()
    {
        return GetResourceManager().GetString(StringPool.GetString(313782801), akge);
    }

    public static string ResourceString318()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747232), akge);
    }

    public static string ResourceString319()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747208), akge);
    }

    public static string ResourceString320()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747449), akge);
    }

    public static string ResourceString321()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747431), akge);
    }

    public static string ResourceString322()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747414), akge);
    }

    public static string ResourceString323()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747396), akge);
    }

    public static string ResourceString324()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747379), akge);
    }

    public static string ResourceString325()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747362), akge);
    }

    public static string ResourceString326()
    {
        return GetResourceManager().GetString(StringPool.GetString(313747330), akge);
    }

    public static string ResourceString327()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745526), akge);
    }

    public static string ResourceString328()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745513), akge);
    }

    public static string ResourceString329()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745500), akge);
    }

    public static string ResourceString330()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745482), akge);
    }

    public static string ResourceString331()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745466), akge);
    }

    public static string ResourceString332()
    {
        return GetResourceManager().GetString(StringPool.GetString(313745447), akge);
    }
}
