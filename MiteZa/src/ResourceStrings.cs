internal sealed partial class ResourceStrings
{
    /// <summary>
    /// Returns one localized string picked by the fixed number 313697548. StringPool.GetString
    /// turns that number into a resource name. The name is then looked up on the object from
    /// GetResourceManager, with akge as the second argument of its GetString call. The method takes
    /// no input and keeps no state, so repeated calls give the same text as long as the pool, the
    /// manager and akge give the same answers.
    /// </summary>
    public static string ResourceString313697548() {
        // C# evaluates GetResourceManager() before the argument list, so the manager is fetched
        // first and the pool is asked second. If fetching the manager throws, StringPool.GetString
        // is never reached. Neither step is wrapped in a try block, so an exception from either
        // one goes straight to the caller.
        return GetResourceManager().GetString(StringPool.GetString(313697548), akge);
    }
    /// <summary>
    /// Same two-step lookup as the method above, differing only in the number 313697781 passed to
    /// the pool. Here the number in the method name matches the number in the body, so a caller can
    /// read the pool id from the name alone.
    /// </summary>
    public static string ResourceString313697781() {
        return GetResourceManager().GetString(StringPool.GetString(313697781), akge);
    }
    public static string ResourceString313697763() {
        return GetResourceManager().GetString(StringPool.GetString(313697763), akge);
    }
    public static string ResourceString313697751() {
        return GetResourceManager().GetString(StringPool.GetString(313697751), akge);
    }
    /// <summary>
    /// Nothing is cached. Each call asks GetResourceManager for the manager again and asks the pool
    /// again for the name, so any cost or side effect in those calls is paid on every use of this
    /// string.
    /// </summary>
    public static string ResourceString313697724() {
        return GetResourceManager().GetString(StringPool.GetString(313697724), akge);
    }
    public static string ResourceString313697703() {
        return GetResourceManager().GetString(StringPool.GetString(313697703), akge);
    }
    public static string ResourceString313697677() {
        return GetResourceManager().GetString(StringPool.GetString(313697677), akge);
    }
    /// <summary>
    /// The result is returned exactly as the manager's GetString gives it, with no null check,
    /// trimming or fallback. Whatever that call returns for a name that has no entry reaches the
    /// caller unchanged, and so does an empty string.
    /// </summary>
    public static string ResourceString313697913() {
        return GetResourceManager().GetString(StringPool.GetString(313697913), akge);
    }
    public static string ResourceString313697893() {
        return GetResourceManager().GetString(StringPool.GetString(313697893), akge);
    }
    public static string ResourceString313697873() {
        return GetResourceManager().GetString(StringPool.GetString(313697873), akge);
    }
    public static string ResourceString313697849() {
        return GetResourceManager().GetString(StringPool.GetString(313697849), akge);
    }
    public static string ResourceString313697833() {
        return GetResourceManager().GetString(StringPool.GetString(313697833), akge);
    }
    public static string ResourceString313697813() {
        return GetResourceManager().GetString(StringPool.GetString(313697813), akge);
    }
    public static string ResourceString313697798() {
        return GetResourceManager().GetString(StringPool.GetString(313697798), akge);
    }
    /// <summary>
    /// akge is read afresh on every call rather than captured once. If its value changes between
    /// two calls, the second call of ResourceString313698032 may return different text for the same
    /// resource name.
    /// </summary>
    public static string ResourceString313698032() {
        return GetResourceManager().GetString(StringPool.GetString(313698032), akge);
    }
    public static string ResourceString313698008() {
        return GetResourceManager().GetString(StringPool.GetString(313698008), akge);
    }
    public static string ResourceString313697983() {
        return GetResourceManager().GetString(StringPool.GetString(313697983), akge);
    }
    public static string ResourceString313697956() {
        return GetResourceManager().GetString(StringPool.GetString(313697956), akge);
    }
    public static string ResourceString313697943() {
        return GetResourceManager().GetString(StringPool.GetString(313697943), akge);
    }
    /// <summary>
    /// The pool number, not the method name, decides which resource is read. Renaming
    /// ResourceString313698175 leaves the lookup unchanged, while editing the literal 313698175 in
    /// the body makes this method read a different name.
    /// </summary>
    public static string ResourceString313698175() {
        return GetResourceManager().GetString(StringPool.GetString(313698175), akge);
    }
    public static string ResourceString313698159() {
        return GetResourceManager().GetString(StringPool.GetString(313698159), akge);
    }
    public static string ResourceString313698135() {
        return GetResourceManager().GetString(StringPool.GetString(313698135), akge);
    }
    public static string ResourceString313698107() {
        return GetResourceManager().GetString(StringPool.GetString(313698107), akge);
    }
    public static string ResourceString313698079() {
        return GetResourceManager().GetString(StringPool.GetString(313698079), akge);
    }
    /// <summary>
    /// The methods are not sorted by their numbers: 313698303 comes after 313698079 and before
    /// 313698287. The order has no effect, because each method stands alone and none calls another.
    /// </summary>
    public static string ResourceString313698303() {
        return GetResourceManager().GetString(StringPool.GetString(313698303), akge);
    }
    public static string ResourceString313698287() {
        return GetResourceManager().GetString(StringPool.GetString(313698287), akge);
    }
    public static string ResourceString313698265() {
        return GetResourceManager().GetString(StringPool.GetString(313698265), akge);
    }
    public static string ResourceString313698237() {
        return GetResourceManager().GetString(StringPool.GetString(313698237), akge);
    }
    public static string ResourceString313698211() {
        return GetResourceManager().GetString(StringPool.GetString(313698211), akge);
    }
    public static string ResourceString313698198() {
        return GetResourceManager().GetString(StringPool.GetString(313698198), akge);
    }
    public static string ResourceString313698182() {
        return GetResourceManager().GetString(StringPool.GetString(313698182), akge);
    }
    /// <summary>
    /// The pool id here drops to 313696371 after the higher numbers above. The accessors carry no
    /// ranking or grouping, so a new one can go anywhere in the class by copying this pattern with
    /// a new pool number.
    /// </summary>
    public static string ResourceString313696371() {
        return GetResourceManager().GetString(StringPool.GetString(313696371), akge);
    }
    public static string ResourceString313696353() {
        return GetResourceManager().GetString(StringPool.GetString(313696353), akge);
    }
    public static string ResourceString313696313() {
        return GetResourceManager().GetString(StringPool.GetString(313696313), akge);
    }
    public static string ResourceString313696277() {
        return GetResourceManager().GetString(StringPool.GetString(313696277), akge);
    }
    /// <summary>
    /// All accessors in this class are public and static. Any code that can see this internal class
    /// can call them without an instance, and a call touches only StringPool, GetResourceManager
    /// and akge.
    /// </summary>
    public static string ResourceString313696502() {
        return GetResourceManager().GetString(StringPool.GetString(313696502), akge);
    }
    public static string ResourceString313696489() {
        return GetResourceManager().GetString(StringPool.GetString(313696489), akge);
    }
    public static string ResourceString313696449() {
        return GetResourceManager().GetString(StringPool.GetString(313696449), akge);
    }
    public static string ResourceString313696428() {
        return GetResourceManager().GetString(StringPool.GetString(313696428), akge);
    }
    public static string ResourceString313696412() {
        return GetResourceManager().GetString(StringPool.GetString(313696412), akge);
    }
    public static string ResourceString313696392() {
        return GetResourceManager().GetString(StringPool.GetString(313696392), akge);
    }
    public static string ResourceString313696628() {
        return GetResourceManager().GetString(StringPool.GetString(313696628), akge);
    }
    public static string ResourceString313696605() {
        return GetResourceManager().GetString(StringPool.GetString(313696605), akge);
    }
    /// <summary>
    /// ResourceString313727444 uses a number far from the run of values around it, yet it is built
    /// the same way. The size or spacing of a pool number changes nothing in how the method runs;
    /// the number is only handed to StringPool.GetString.
    /// </summary>
    public static string ResourceString313727444() {
        return GetResourceManager().GetString(StringPool.GetString(313727444), akge);
    }
    public static string ResourceString313696581() {
        return GetResourceManager().GetString(StringPool.GetString(313696581), akge);
    }
    public static string ResourceString313696564() {
        return GetResourceManager().GetString(StringPool.GetString(313696564), akge);
    }
    public static string ResourceString313696522() {
        return GetResourceManager().GetString(StringPool.GetString(313696522), akge);
    }
    /// <summary>
    /// The resource name never appears as a literal in this method; it exists only as the pool's
    /// answer for 313696732. Finding out which text a caller receives means following that number
    /// through StringPool.GetString.
    /// </summary>
    public static string ResourceString313696732() {
        return GetResourceManager().GetString(StringPool.GetString(313696732), akge);
    }
    public static string ResourceString313696708() {
        return GetResourceManager().GetString(StringPool.GetString(313696708), akge);
    }
    public static string ResourceString313696680() {
        return GetResourceManager().GetString(StringPool.GetString(313696680), akge);
    }
    public static string ResourceString313696649() {
        return GetResourceManager().GetString(StringPool.GetString(313696649), akge);
    }
    public static string ResourceString313696879() {
        return GetResourceManager().GetString(StringPool.GetString(313696879), akge);
    }
    /// <summary>
    /// If the pool gives nothing usable for 313727432, or the manager holds nothing under the name
    /// it gives, this method adds no handling of its own. The outcome is whatever those two calls
    /// do in that case.
    /// </summary>
    public static string ResourceString313727432() {
        return GetResourceManager().GetString(StringPool.GetString(313727432), akge);
    }
    public static string ResourceString313696862() {
        return GetResourceManager().GetString(StringPool.GetString(313696862), akge);
    }
    public static string ResourceString313696838() {
        return GetResourceManager().GetString(StringPool.GetString(313696838), akge);
    }
    public static string ResourceString313696810() {
        return GetResourceManager().GetString(StringPool.GetString(313696810), akge);
    }
    public static string ResourceString313696792() {
        return GetResourceManager().GetString(StringPool.GetString(313696792), akge);
    }
    public static string ResourceString313696770() {
        return GetResourceManager().GetString(StringPool.GetString(313696770), akge);
    }
    /// <summary>
    /// Two accessors passing the same pool number would read the same resource. Keeping the numbers
    /// distinct is what ties each accessor, such as this one with 313697014, to its own text.
    /// </summary>
    public static string ResourceString313697014() {
        return GetResourceManager().GetString(StringPool.GetString(313697014), akge);
    }
    public static string ResourceString313697003() {
        return GetResourceManager().GetString(StringPool.GetString(313697003), akge);
    }
    public static string ResourceString313696984() {
        return GetResourceManager().GetString(StringPool.GetString(313696984), akge);
    }
    public static string ResourceString313696960() {
        return GetResourceManager().GetString(StringPool.GetString(313696960), akge);
    }
    public static string ResourceString313696942() {
        return GetResourceManager().GetString(StringPool.GetString(313696942), akge);
    }
    public static string ResourceString313696931() {
        return GetResourceManager().GetString(StringPool.GetString(313696931), akge);
    }
    /// <summary>
    /// The returned string gets no formatting here. If the stored text holds placeholders, filling
    /// them is left to the caller.
    /// </summary>
    public static string ResourceString313727708() {
        return GetResourceManager().GetString(StringPool.GetString(313727708), akge);
    }
    public static string ResourceString313696897() {
        return GetResourceManager().GetString(StringPool.GetString(313696897), akge);
    }
    public static string ResourceString313697124() {
        return GetResourceManager().GetString(StringPool.GetString(313697124), akge);
    }
    public static string ResourceString313697107() {
        return GetResourceManager().GetString(StringPool.GetString(313697107), akge);
    }
    public static string ResourceString313697081() {
        return GetResourceManager().GetString(StringPool.GetString(313697081), akge);
    }
    /// <summary>
    /// The second argument to the manager's GetString is akge, not a parameter, so callers cannot
    /// choose it per call. Changing akge is the one shared lever that alters what every accessor
    /// returns for its name.
    /// </summary>
    public static string ResourceString313727628() {
        return GetResourceManager().GetString(StringPool.GetString(313727628), akge);
    }
    public static string ResourceString313697058() {
        return GetResourceManager().GetString(StringPool.GetString(313697058), akge);
    }
    public static string ResourceString313697038() {
        return GetResourceManager().GetString(StringPool.GetString(313697038), akge);
    }
    public static string ResourceString313697273() {
        return GetResourceManager().GetString(StringPool.GetString(313697273), akge);
    }
    public static string ResourceString313697246() {
        return GetResourceManager().GetString(StringPool.GetString(313697246), akge);
    }
    public static string ResourceString313697225() {
        return GetResourceManager().GetString(StringPool.GetString(313697225), akge);
    }
    public static string ResourceString313697198() {
        return GetResourceManager().GetString(StringPool.GetString(313697198), akge);
    }
    public static string ResourceString313697179() {
        return GetResourceManager().GetString(StringPool.GetString(313697179), akge);
    }
    public static string ResourceString313697157() {
        return GetResourceManager().GetString(StringPool.GetString(313697157), akge);
    }
    /// <summary>
    /// A change to GetResourceManager or to akge affects this method and every other accessor in
    /// the class at once, since each one routes through those same two members.
    /// </summary>
    public static string ResourceString313703532() {
        return GetResourceManager().GetString(StringPool.GetString(313703532), akge);
    }
    public static string ResourceString313703507() {
        return GetResourceManager().GetString(StringPool.GetString(313703507), akge);
    }
    public static string ResourceString313703489() {
        return GetResourceManager().GetString(StringPool.GetString(313703489), akge);
    }
    /// <summary>
    /// ResourceString313727851 takes no arguments, so nothing a caller passes can make it fail. Any
    /// failure comes from StringPool, GetResourceManager or the resource lookup itself.
    /// </summary>
    public static string ResourceString313727851() {
        return GetResourceManager().GetString(StringPool.GetString(313727851), akge);
    }
    public static string ResourceString313703467() {
        return GetResourceManager().GetString(StringPool.GetString(313703467), akge);
    }
    public static string ResourceString313703446() {
        return GetResourceManager().GetString(StringPool.GetString(313703446), akge);
    }
    public static string ResourceString313703429() {
        return GetResourceManager().GetString(StringPool.GetString(313703429), akge);
    }
    /// <summary>
    /// Each accessor holds only a constant. Replacing a call to ResourceString313727834 with the
    /// same inline expression using 313727834 gives the same result; the method serves as a named
    /// entry point for that one constant.
    /// </summary>
    public static string ResourceString313727834() {
        return GetResourceManager().GetString(StringPool.GetString(313727834), akge);
    }
    public static string ResourceString313703662() {
        return GetResourceManager().GetString(StringPool.GetString(313703662), akge);
    }
    public static string ResourceString313703636() {
        return GetResourceManager().GetString(StringPool.GetString(313703636), akge);
    }
    public static string ResourceString313703615() {
        return GetResourceManager().GetString(StringPool.GetString(313703615), akge);
    }
    public static string ResourceString313703589() {
        return GetResourceManager().GetString(StringPool.GetString(313703589), akge);
    }
    public static string ResourceString313703569() {
        return GetResourceManager().GetString(StringPool.GetString(313703569), akge);
    }
    public static string ResourceString313703785() {
        return GetResourceManager().GetString(StringPool.GetString(313703785), akge);
    }
    public static string ResourceString313703760() {
        return GetResourceManager().GetString(StringPool.GetString(313703760), akge);
    }
    public static string ResourceString313703729() {
        return GetResourceManager().GetString(StringPool.GetString(313703729), akge);
    }
    /// <summary>
    /// Trace for this method: GetResourceManager() yields the manager, then
    /// StringPool.GetString(313703934) yields a name. That name and akge go to the manager's
    /// GetString, and the string it returns is this method's result.
    /// </summary>
    public static string ResourceString313703934() {
        return GetResourceManager().GetString(StringPool.GetString(313703934), akge);
    }
    public static string ResourceString313703911() {
        return GetResourceManager().GetString(StringPool.GetString(313703911), akge);
    }
    public static string ResourceString313703876() {
        return GetResourceManager().GetString(StringPool.GetString(313703876), akge);
    }
    public static string ResourceString313703850() {
        return GetResourceManager().GetString(StringPool.GetString(313703850), akge);
    }
    public static string ResourceString313704049() {
        return GetResourceManager().GetString(StringPool.GetString(313704049), akge);
    }
    public static string ResourceString313703996() {
        return GetResourceManager().GetString(StringPool.GetString(313703996), akge);
    }
    public static string ResourceString313703981() {
        return GetResourceManager().GetString(StringPool.GetString(313703981), akge);
    }
    public static string ResourceString313703943() {
        return GetResourceManager().GetString(StringPool.GetString(313703943), akge);
    }
    /// <summary>
    /// No locking and no writes happen in this method; it only reads akge and calls out. How
    /// concurrent calls behave therefore depends only on StringPool, GetResourceManager and the
    /// manager's GetString.
    /// </summary>
    public static string ResourceString313704182() {
        return GetResourceManager().GetString(StringPool.GetString(313704182), akge);
    }
    public static string ResourceString313704150() {
        return GetResourceManager().GetString(StringPool.GetString(313704150), akge);
    }
    public static string ResourceString313704137() {
        return GetResourceManager().GetString(StringPool.GetString(313704137), akge);
    }
    public static string ResourceString313704123() {
        return GetResourceManager().GetString(StringPool.GetString(313704123), akge);
    }
    public static string ResourceString313704103() {
        return GetResourceManager().GetString(StringPool.GetString(313704103), akge);
    }
    public static string ResourceString313704079() {
        return GetResourceManager().GetString(StringPool.GetString(313704079), akge);
    }
    public static string ResourceString313704303() {
        return GetResourceManager().GetString(StringPool.GetString(313704303), akge);
    }
    public static string ResourceString313704283() {
        return GetResourceManager().GetString(StringPool.GetString(313704283), akge);
    }
    public static string ResourceString313704267() {
        return GetResourceManager().GetString(StringPool.GetString(313704267), akge);
    }
    public static string ResourceString313704252() {
        return GetResourceManager().GetString(StringPool.GetString(313704252), akge);
    }
    public static string ResourceString313704232() {
        return GetResourceManager().GetString(StringPool.GetString(313704232), akge);
    }
    public static string ResourceString313704215() {
        return GetResourceManager().GetString(StringPool.GetString(313704215), akge);
    }
    /// <summary>
    /// Because nothing is memoized here, a caller that needs this text many times in a loop can
    /// keep the returned string rather than repeat the pool and manager lookups on each pass.
    /// </summary>
    public static string ResourceString313704446() {
        return GetResourceManager().GetString(StringPool.GetString(313704446), akge);
    }
    public static string ResourceString313704423() {
        return GetResourceManager().GetString(StringPool.GetString(313704423), akge);
    }
    public static string ResourceString313704392() {
        return GetResourceManager().GetString(StringPool.GetString(313704392), akge);
    }
    public static string ResourceString313704378() {
        return GetResourceManager().GetString(StringPool.GetString(313704378), akge);
    }
    public static string ResourceString313704354() {
        return GetResourceManager().GetString(StringPool.GetString(313704354), akge);
    }
    public static string ResourceString313704341() {
        return GetResourceManager().GetString(StringPool.GetString(313704341), akge);
    }
    /// <summary>
    /// Pool numbers in this stretch restart at 313702522, below the values just above. This code
    /// reads each number only once, as the argument to StringPool.GetString, so the jumps between
    /// neighbours do not matter to it.
    /// </summary>
    public static string ResourceString313702522() {
        return GetResourceManager().GetString(StringPool.GetString(313702522), akge);
    }
    public static string ResourceString313702498() {
        return GetResourceManager().GetString(StringPool.GetString(313702498), akge);
    }
    public static string ResourceString313702461() {
        return GetResourceManager().GetString(StringPool.GetString(313702461), akge);
    }
    public static string ResourceString313702416() {
        return GetResourceManager().GetString(StringPool.GetString(313702416), akge);
    }
    public static string ResourceString313702652() {
        return GetResourceManager().GetString(StringPool.GetString(313702652), akge);
    }
    public static string ResourceString313702632() {
        return GetResourceManager().GetString(StringPool.GetString(313702632), akge);
    }
    /// <summary>
    /// ResourceString313729812 sits among neighbours with much closer numbers, but it works exactly
    /// like them; only the constant differs.
    /// </summary>
    public static string ResourceString313729812() {
        return GetResourceManager().GetString(StringPool.GetString(313729812), akge);
    }
    public static string ResourceString313702612() {
        return GetResourceManager().GetString(StringPool.GetString(313702612), akge);
    }
    public static string ResourceString313702597() {
        return GetResourceManager().GetString(StringPool.GetString(313702597), akge);
    }
    public static string ResourceString313702585() {
        return GetResourceManager().GetString(StringPool.GetString(313702585), akge);
    }
    public static string ResourceString313702564() {
        return GetResourceManager().GetString(StringPool.GetString(313702564), akge);
    }
    public static string ResourceString313702547() {
        return GetResourceManager().GetString(StringPool.GetString(313702547), akge);
    }
    public static string ResourceString313702779() {
        return GetResourceManager().GetString(StringPool.GetString(313702779), akge);
    }
    public static string ResourceString313702751() {
        return GetResourceManager().GetString(StringPool.GetString(313702751), akge);
    }
    public static string ResourceString313702709() {
        return GetResourceManager().GetString(StringPool.GetString(313702709), akge);
    }
    /// <summary>
    /// Deleting this method breaks any caller that names it at compile time. It changes nothing for
    /// the other accessors, since none of them depends on another.
    /// </summary>
    public static string ResourceString313727792() {
        return GetResourceManager().GetString(StringPool.GetString(313727792), akge);
    }
    public static string ResourceString313702663() {
        return GetResourceManager().GetString(StringPool.GetString(313702663), akge);
    }
    public static string ResourceString313702897() {
        return GetResourceManager().GetString(StringPool.GetString(313702897), akge);
    }
    public static string ResourceString313702876() {
        return GetResourceManager().GetString(StringPool.GetString(313702876), akge);
    }
    public static string ResourceString313702862() {
        return GetResourceManager().GetString(StringPool.GetString(313702862), akge);
    }
    public static string ResourceString313702844() {
        return GetResourceManager().GetString(StringPool.GetString(313702844), akge);
    }
    public static string ResourceString313702831() {
        return GetResourceManager().GetString(StringPool.GetString(313702831), akge);
    }
    public static string ResourceString313702808() {
        return GetResourceManager().GetString(StringPool.GetString(313702808), akge);
    }
    public static string ResourceString313702795() {
        return GetResourceManager().GetString(StringPool.GetString(313702795), akge);
    }
    /// <summary>
    /// The class is internal, so these accessors are reachable only from within the same assembly,
    /// or from assemblies it grants access to. Changing the class's visibility would expose every
    /// accessor at once.
    /// </summary>
    public static string ResourceString313703030() {
        return GetResourceManager().GetString(StringPool.GetString(313703030), akge);
    }
    /// <summary>
    /// ResourceString313782957 carries the largest pool number in this region. It still uses the
    /// same call pattern: one pool lookup, then one manager lookup with akge.
    /// </summary>
    public static string ResourceString313782957() {
        return GetResourceManager().GetString(StringPool.GetString(313782957), akge);
    }
    public static string ResourceString313703007() {
        return GetResourceManager().GetString(StringPool.GetString(313703007), akge);
    }
    public static string ResourceString313702986() {
        return GetResourceManager().GetString(StringPool.GetString(313702986), akge);
    }
    public static string ResourceString313702958() {
        return GetResourceManager().GetString(StringPool.GetString(313702958), akge);
    }
    public static string ResourceString313702938() {
        return GetResourceManager().GetString(StringPool.GetString(313702938), akge);
    }
    /// <summary>
    /// The class is sealed, so no subclass can add to or alter this set of accessors by
    /// inheritance. New entries have to be written as further static methods of ResourceStrings.
    /// </summary>
    public static string ResourceString313729218() {
        return GetResourceManager().GetString(StringPool.GetString(313729218), akge);
    }
    public static string ResourceString313702916() {
        return GetResourceManager().GetString(StringPool.GetString(313702916), akge);
    }
    public static string ResourceString313703148() {
        return GetResourceManager().GetString(StringPool.GetString(313703148), akge);
    }
    public static string ResourceString313703134() {
        return GetResourceManager().GetString(StringPool.GetString(313703134), akge);
    }
    public static string ResourceString313703116() {
        return GetResourceManager().GetString(StringPool.GetString(313703116), akge);
    }
    public static string ResourceString313703102() {
        return GetResourceManager().GetString(StringPool.GetString(313703102), akge);
    }
    public static string ResourceString313703084() {
        return GetResourceManager().GetString(StringPool.GetString(313703084), akge);
    }
    public static string ResourceString313703059() {
        return GetResourceManager().GetString(StringPool.GetString(313703059), akge);
    }
    /// <summary>
    /// The pool call sits inside the manager call's argument list. The resource name is therefore
    /// fully resolved before GetString on the manager starts, and it is never stored anywhere
    /// beyond that one call.
    /// </summary>
    public static string ResourceString313729734() {
        return GetResourceManager().GetString(StringPool.GetString(313729734), akge);
    }
    public static string ResourceString313703280() {
        return GetResourceManager().GetString(StringPool.GetString(313703280), akge);
    }
    public static string ResourceString313703267() {
        return GetResourceManager().GetString(StringPool.GetString(313703267), akge);
    }
    public static string ResourceString313703253() {
        return GetResourceManager().GetString(StringPool.GetString(313703253), akge);
    }
    public static string ResourceString313703234() {
        return GetResourceManager().GetString(StringPool.GetString(313703234), akge);
    }
    public static string ResourceString313703215() {
        return GetResourceManager().GetString(StringPool.GetString(313703215), akge);
    }
    public static string ResourceString313703185() {
        return GetResourceManager().GetString(StringPool.GetString(313703185), akge);
    }
    /// <summary>
    /// If StringPool.GetString(313703419) returns a name the manager does not know, this method
    /// does not try another name or culture. It passes on the manager's answer as is.
    /// </summary>
    public static string ResourceString313703419() {
        return GetResourceManager().GetString(StringPool.GetString(313703419), akge);
    }
    public static string ResourceString313703398() {
        return GetResourceManager().GetString(StringPool.GetString(313703398), akge);
    }
    public static string ResourceString313703377() {
        return GetResourceManager().GetString(StringPool.GetString(313703377), akge);
    }
    public static string ResourceString313703362() {
        return GetResourceManager().GetString(StringPool.GetString(313703362), akge);
    }
    public static string ResourceString313703345() {
        return GetResourceManager().GetString(StringPool.GetString(313703345), akge);
    }
    public static string ResourceString313703327() {
        return GetResourceManager().GetString(StringPool.GetString(313703327), akge);
    }
    public static string ResourceString313703306() {
        return GetResourceManager().GetString(StringPool.GetString(313703306), akge);
    }
    /// <summary>
    /// ResourceString313727964 is one more fixed entry in the same pattern. Callers depend on the
    /// method name, while the lookup depends only on 313727964, so the two can be changed
    /// independently.
    /// </summary>
    public static string ResourceString313727964() {
        return GetResourceManager().GetString(StringPool.GetString(313727964), akge);
    }
    public static string ResourceString313701497() {
        return GetResourceManager().GetString(StringPool.GetString(313701497), akge);
    }
    public static string ResourceString313701479() {
        return GetResourceManager().GetString(StringPool.GetString(313701479), akge);
    }
    public static string ResourceString313701463() {
        return GetResourceManager().GetString(StringPool.GetString(313701463), akge);
    }
    public static string ResourceString313701439() {
        return GetResourceManager().GetString(StringPool.GetString(313701439), akge);
    }
    /// <summary>
    /// Each call makes exactly two outside calls, GetResourceManager and the pool, plus the
    /// manager's GetString. No other side effects happen in this method.
    /// </summary>
    public static string ResourceString313727873() {
        return GetResourceManager().GetString(StringPool.GetString(313727873), akge);
    }
    public static string ResourceString313701405() {
        return GetResourceManager().GetString(StringPool.GetString(313701405), akge);
    }
    public static string ResourceString313701386() {
        return GetResourceManager().GetString(StringPool.GetString(313701386), akge);
    }
    public static string ResourceString313701629() {
        return GetResourceManager().GetString(StringPool.GetString(313701629), akge);
    }
    public static string ResourceString313701608() {
        return GetResourceManager().GetString(StringPool.GetString(313701608), akge);
    }
    /// <summary>
    /// Moving this method to a different place in the class, or into another declaration of the
    /// partial ResourceStrings, changes no result. The order of members plays no part in any
    /// lookup.
    /// </summary>
    public static string ResourceString313726068() {
        return GetResourceManager().GetString(StringPool.GetString(313726068), akge);
    }
    public static string ResourceString313701581() {
        return GetResourceManager().GetString(StringPool.GetString(313701581), akge);
    }
    public static string ResourceString313701558() {
        return GetResourceManager().GetString(StringPool.GetString(313701558), akge);
    }
    public static string ResourceString313701545() {
        return GetResourceManager().GetString(StringPool.GetString(313701545), akge);
    }
    public static string ResourceString313701531() {
        return GetResourceManager().GetString(StringPool.GetString(313701531), akge);
    }
    public static string ResourceString313701514() {
        return GetResourceManager().GetString(StringPool.GetString(313701514), akge);
    }
    public static string ResourceString313701744() {
        return GetResourceManager().GetString(StringPool.GetString(313701744), akge);
    }
    public static string ResourceString313701727() {
        return GetResourceManager().GetString(StringPool.GetString(313701727), akge);
    }
    /// <summary>
    /// A caller that wants text for a specific culture cannot get it through
    /// ResourceString313732886. The culture argument is fixed to akge inside the method, with no
    /// overload that takes one.
    /// </summary>
    public static string ResourceString313732886() {
        return GetResourceManager().GetString(StringPool.GetString(313732886), akge);
    }
    public static string ResourceString313701712() {
        return GetResourceManager().GetString(StringPool.GetString(313701712), akge);
    }
    public static string ResourceString313701690() {
        return GetResourceManager().GetString(StringPool.GetString(313701690), akge);
    }
    public static string ResourceString313701664() {
        return GetResourceManager().GetString(StringPool.GetString(313701664), akge);
    }
    public static string ResourceString313701644() {
        return GetResourceManager().GetString(StringPool.GetString(313701644), akge);
    }
    public static string ResourceString313701878() {
        return GetResourceManager().GetString(StringPool.GetString(313701878), akge);
    }
    public static string ResourceString313701854() {
        return GetResourceManager().GetString(StringPool.GetString(313701854), akge);
    }
    public static string ResourceString313701826() {
        return GetResourceManager().GetString(StringPool.GetString(313701826), akge);
    }
    public static string ResourceString313701798() {
        return GetResourceManager().GetString(StringPool.GetString(313701798), akge);
    }
    public static string ResourceString313701783() {
        return GetResourceManager().GetString(StringPool.GetString(313701783), akge);
    }
    public static string ResourceString313701764() {
        return GetResourceManager().GetString(StringPool.GetString(313701764), akge);
    }
    public static string ResourceString313702001() {
        return GetResourceManager().GetString(StringPool.GetString(313702001), akge);
    }
    /// <summary>
    /// Since the manager is fetched on each call, a different manager returned by
    /// GetResourceManager from one call to the next would make ResourceString313725987 read from
    /// that new source. Nothing here pins an earlier instance.
    /// </summary>
    public static string ResourceString313725987() {
        return GetResourceManager().GetString(StringPool.GetString(313725987), akge);
    }
    public static string ResourceString313701962() {
        return GetResourceManager().GetString(StringPool.GetString(313701962), akge);
    }
    public static string ResourceString313701940() {
        return GetResourceManager().GetString(StringPool.GetString(313701940), akge);
    }
    public static string ResourceString313701918() {
        return GetResourceManager().GetString(StringPool.GetString(313701918), akge);
    }
    public static string ResourceString313701900() {
        return GetResourceManager().GetString(StringPool.GetString(313701900), akge);
    }
    public static string ResourceString313702143() {
        return GetResourceManager().GetString(StringPool.GetString(313702143), akge);
    }
    public static string ResourceString313702119() {
        return GetResourceManager().GetString(StringPool.GetString(313702119), akge);
    }
    /// <summary>
    /// ResourceString313725961 is a plain static call with no instance state. It can be invoked
    /// before any ResourceStrings object exists, provided GetResourceManager and akge are ready to
    /// use at that time.
    /// </summary>
    public static string ResourceString313725961() {
        return GetResourceManager().GetString(StringPool.GetString(313725961), akge);
    }
    public static string ResourceString313702107() {
        return GetResourceManager().GetString(StringPool.GetString(313702107), akge);
    }
    public static string ResourceString313702072() {
        return GetResourceManager().GetString(StringPool.GetString(313702072), akge);
    }
    public static string ResourceString313702035() {
        return GetResourceManager().GetString(StringPool.GetString(313702035), akge);
    }
    public static string ResourceString313702254() {
        return GetResourceManager().GetString(StringPool.GetString(313702254), akge);
    }
    public static string ResourceString313702242() {
        return GetResourceManager().GetString(StringPool.GetString(313702242), akge);
    }
    public static string ResourceString313702206() {
        return GetResourceManager().GetString(StringPool.GetString(313702206), akge);
    }
    public static string ResourceString313702175() {
        return GetResourceManager().GetString(StringPool.GetString(313702175), akge);
    }
    public static string ResourceString313702148() {
        return GetResourceManager().GetString(StringPool.GetString(313702148), akge);
    }
    /// <summary>
    /// The string returned for 313702382 is never compared, split or checked here. Validating that
    /// the text is present or well formed is up to the code that calls this accessor.
    /// </summary>
    public static string ResourceString313702382() {
        return GetResourceManager().GetString(StringPool.GetString(313702382), akge);
    }
    public static string ResourceString313702367() {
        return GetResourceManager().GetString(StringPool.GetString(313702367), akge);
    }
    public static string ResourceString313702345() {
        return GetResourceManager().GetString(StringPool.GetString(313702345), akge);
    }
    public static string ResourceString313702316() {
        return GetResourceManager().GetString(StringPool.GetString(313702316), akge);
    }
    public static string ResourceString313702283() {
        return GetResourceManager().GetString(StringPool.GetString(313702283), akge);
    }
    /// <summary>
    /// From here the pool numbers run in the 3137004xx to 3137013xx range. The body is unchanged
    /// apart from the constant, so a fault in one accessor of this shape points to the pool entry
    /// or the resource, not the method.
    /// </summary>
    public static string ResourceString313700467() {
        return GetResourceManager().GetString(StringPool.GetString(313700467), akge);
    }
    public static string ResourceString313700437() {
        return GetResourceManager().GetString(StringPool.GetString(313700437), akge);
    }
    public static string ResourceString313700410() {
        return GetResourceManager().GetString(StringPool.GetString(313700410), akge);
    }
    public static string ResourceString313700381() {
        return GetResourceManager().GetString(StringPool.GetString(313700381), akge);
    }
    public static string ResourceString313700366() {
        return GetResourceManager().GetString(StringPool.GetString(313700366), akge);
    }
    public static string ResourceString313700587() {
        return GetResourceManager().GetString(StringPool.GetString(313700587), akge);
    }
    public static string ResourceString313700572() {
        return GetResourceManager().GetString(StringPool.GetString(313700572), akge);
    }
    public static string ResourceString313700550() {
        return GetResourceManager().GetString(StringPool.GetString(313700550), akge);
    }
    public static string ResourceString313700538() {
        return GetResourceManager().GetString(StringPool.GetString(313700538), akge);
    }
    public static string ResourceString313700519() {
        return GetResourceManager().GetString(StringPool.GetString(313700519), akge);
    }
    public static string ResourceString313700497() {
        return GetResourceManager().GetString(StringPool.GetString(313700497), akge);
    }
    public static string ResourceString313700727() {
        return GetResourceManager().GetString(StringPool.GetString(313700727), akge);
    }
    public static string ResourceString313700708() {
        return GetResourceManager().GetString(StringPool.GetString(313700708), akge);
    }
    /// <summary>
    /// ResourceString313726174 stands among close neighbours like the other high-numbered entries.
    /// None of them needs special handling, because the code treats every pool number alike.
    /// </summary>
    public static string ResourceString313726174() {
        return GetResourceManager().GetString(StringPool.GetString(313726174), akge);
    }
    public static string ResourceString313700695() {
        return GetResourceManager().GetString(StringPool.GetString(313700695), akge);
    }
    public static string ResourceString313700680() {
        return GetResourceManager().GetString(StringPool.GetString(313700680), akge);
    }
    /// <summary>
    /// If GetResourceManager fails on a call, this accessor and every other one fail in the same
    /// way, since each begins with that call before doing anything else.
    /// </summary>
    public static string ResourceString313726133() {
        return GetResourceManager().GetString(StringPool.GetString(313726133), akge);
    }
    public static string ResourceString313700651() {
        return GetResourceManager().GetString(StringPool.GetString(313700651), akge);
    }
    public static string ResourceString313700628() {
        return GetResourceManager().GetString(StringPool.GetString(313700628), akge);
    }
    public static string ResourceString313700861() {
        return GetResourceManager().GetString(StringPool.GetString(313700861), akge);
    }
    public static string ResourceString313700846() {
        return GetResourceManager().GetString(StringPool.GetString(313700846), akge);
    }
    public static string ResourceString313700829() {
        return GetResourceManager().GetString(StringPool.GetString(313700829), akge);
    }
    public static string ResourceString313700804() {
        return GetResourceManager().GetString(StringPool.GetString(313700804), akge);
    }
    public static string ResourceString313700784() {
        return GetResourceManager().GetString(StringPool.GetString(313700784), akge);
    }
    public static string ResourceString313700764() {
        return GetResourceManager().GetString(StringPool.GetString(313700764), akge);
    }
    public static string ResourceString313700743() {
        return GetResourceManager().GetString(StringPool.GetString(313700743), akge);
    }
    public static string ResourceString313700970() {
        return GetResourceManager().GetString(StringPool.GetString(313700970), akge);
    }
    /// <summary>
    /// For ResourceString313726208, the manager is fetched first, then the name for 313726208, then
    /// the text for that name and akge. Any one of the three steps failing ends the call with no
    /// partial result.
    /// </summary>
    public static string ResourceString313726208() {
        return GetResourceManager().GetString(StringPool.GetString(313726208), akge);
    }
    public static string ResourceString313700949() {
        return GetResourceManager().GetString(StringPool.GetString(313700949), akge);
    }
    public static string ResourceString313700909() {
        return GetResourceManager().GetString(StringPool.GetString(313700909), akge);
    }
    public static string ResourceString313700888() {
        return GetResourceManager().GetString(StringPool.GetString(313700888), akge);
    }
    /// <summary>
    /// This accessor cannot return a value cached from an earlier call. Even when the same text is
    /// asked for repeatedly, each call goes through the pool and the manager again.
    /// </summary>
    public static string ResourceString313726455() {
        return GetResourceManager().GetString(StringPool.GetString(313726455), akge);
    }
    public static string ResourceString313700871() {
        return GetResourceManager().GetString(StringPool.GetString(313700871), akge);
    }
    public static string ResourceString313701108() {
        return GetResourceManager().GetString(StringPool.GetString(313701108), akge);
    }
    public static string ResourceString313701088() {
        return GetResourceManager().GetString(StringPool.GetString(313701088), akge);
    }
    public static string ResourceString313701048() {
        return GetResourceManager().GetString(StringPool.GetString(313701048), akge);
    }
    public static string ResourceString313701004() {
        return GetResourceManager().GetString(StringPool.GetString(313701004), akge);
    }
    public static string ResourceString313701234() {
        return GetResourceManager().GetString(StringPool.GetString(313701234), akge);
    }
    public static string ResourceString313701222() {
        return GetResourceManager().GetString(StringPool.GetString(313701222), akge);
    }
    public static string ResourceString313701208() {
        return GetResourceManager().GetString(StringPool.GetString(313701208), akge);
    }
    public static string ResourceString313701180() {
        return GetResourceManager().GetString(StringPool.GetString(313701180), akge);
    }
    public static string ResourceString313701163() {
        return GetResourceManager().GetString(StringPool.GetString(313701163), akge);
    }
    public static string ResourceString313701132() {
        return GetResourceManager().GetString(StringPool.GetString(313701132), akge);
    }
    /// <summary>
    /// An accessor of this shape is a single expression, so adding logging, caching or a fallback
    /// would mean changing every method that follows the pattern, not just this one.
    /// </summary>
    public static string ResourceString313701355() {
        return GetResourceManager().GetString(StringPool.GetString(313701355), akge);
    }
    public static string ResourceString313701326() {
        return GetResourceManager().GetString(StringPool.GetString(313701326), akge);
    }
    public static string ResourceString313701297() {
        return GetResourceManager().GetString(StringPool.GetString(313701297), akge);
    }
    public static string ResourceString313701272() {
        return GetResourceManager().GetString(StringPool.GetString(313701272), akge);
    }
    public static string ResourceString313701261() {
        return GetResourceManager().GetString(StringPool.GetString(313701261), akge);
    }
    /// <summary>
    /// The numbers now move into the 3137075xx range. As before, the value 313707637 is used only
    /// as the pool argument and plays no other role.
    /// </summary>
    public static string ResourceString313707637() {
        return GetResourceManager().GetString(StringPool.GetString(313707637), akge);
    }
    public static string ResourceString313707625() {
        return GetResourceManager().GetString(StringPool.GetString(313707625), akge);
    }
    public static string ResourceString313707599() {
        return GetResourceManager().GetString(StringPool.GetString(313707599), akge);
    }
    public static string ResourceString313707569() {
        return GetResourceManager().GetString(StringPool.GetString(313707569), akge);
    }
    public static string ResourceString313707549() {
        return GetResourceManager().GetString(StringPool.GetString(313707549), akge);
    }
    public static string ResourceString313707528() {
        return GetResourceManager().GetString(StringPool.GetString(313707528), akge);
    }
    public static string ResourceString313707760() {
        return GetResourceManager().GetString(StringPool.GetString(313707760), akge);
    }
    public static string ResourceString313707738() {
        return GetResourceManager().GetString(StringPool.GetString(313707738), akge);
    }
    public static string ResourceString313707714() {
        return GetResourceManager().GetString(StringPool.GetString(313707714), akge);
    }
    public static string ResourceString313707688() {
        return GetResourceManager().GetString(StringPool.GetString(313707688), akge);
    }
    public static string ResourceString313707665() {
        return GetResourceManager().GetString(StringPool.GetString(313707665), akge);
    }
    /// <summary>
    /// Reading akge without synchronization means a call that overlaps a change to akge may see
    /// either the old or the new value, in line with ordinary field reads in C#.
    /// </summary>
    public static string ResourceString313707897() {
        return GetResourceManager().GetString(StringPool.GetString(313707897), akge);
    }
    public static string ResourceString313707872() {
        return GetResourceManager().GetString(StringPool.GetString(313707872), akge);
    }
    public static string ResourceString313707840() {
        return GetResourceManager().GetString(StringPool.GetString(313707840), akge);
    }
    public static string ResourceString313707823() {
        return GetResourceManager().GetString(StringPool.GetString(313707823), akge);
    }
    public static string ResourceString313707795() {
        return GetResourceManager().GetString(StringPool.GetString(313707795), akge);
    }
    public static string ResourceString313708030() {
        return GetResourceManager().GetString(StringPool.GetString(313708030), akge);
    }
    public static string ResourceString313708013() {
        return GetResourceManager().GetString(StringPool.GetString(313708013), akge);
    }
    public static string ResourceString313707990() {
        return GetResourceManager().GetString(StringPool.GetString(313707990), akge);
    }
    public static string ResourceString313707977() {
        return GetResourceManager().GetString(StringPool.GetString(313707977), akge);
    }
    public static string ResourceString313707962() {
        return GetResourceManager().GetString(StringPool.GetString(313707962), akge);
    }
    public static string ResourceString313707928() {
        return GetResourceManager().GetString(StringPool.GetString(313707928), akge);
    }
    public static string ResourceString313708146() {
        return GetResourceManager().GetString(StringPool.GetString(313708146), akge);
    }
    public static string ResourceString313708135() {
        return GetResourceManager().GetString(StringPool.GetString(313708135), akge);
    }
    public static string ResourceString313708104() {
        return GetResourceManager().GetString(StringPool.GetString(313708104), akge);
    }
    public static string ResourceString313708086() {
        return GetResourceManager().GetString(StringPool.GetString(313708086), akge);
    }
    /// <summary>
    /// ResourceString313726380 is another high number placed among lower ones. Its position and its
    /// value are both irrelevant to how it behaves.
    /// </summary>
    public static string ResourceString313726380() {
        return GetResourceManager().GetString(StringPool.GetString(313726380), akge);
    }
    public static string ResourceString313708066() {
        return GetResourceManager().GetString(StringPool.GetString(313708066), akge);
    }
    public static string ResourceString313708285() {
        return GetResourceManager().GetString(StringPool.GetString(313708285), akge);
    }
    public static string ResourceString313708255() {
        return GetResourceManager().GetString(StringPool.GetString(313708255), akge);
    }
    public static string ResourceString313708221() {
        return GetResourceManager().GetString(StringPool.GetString(313708221), akge);
    }
    public static string ResourceString313708192() {
        return GetResourceManager().GetString(StringPool.GetString(313708192), akge);
    }
    public static string ResourceString313708172() {
        return GetResourceManager().GetString(StringPool.GetString(313708172), akge);
    }
    /// <summary>
    /// If a later edit gave this method a parameter, every existing call site would stop compiling.
    /// As written, callers pass nothing, and the number 313708395 fixes the text.
    /// </summary>
    public static string ResourceString313708395() {
        return GetResourceManager().GetString(StringPool.GetString(313708395), akge);
    }
    public static string ResourceString313708374() {
        return GetResourceManager().GetString(StringPool.GetString(313708374), akge);
    }
    public static string ResourceString313708349() {
        return GetResourceManager().GetString(StringPool.GetString(313708349), akge);
    }
    public static string ResourceString313708321() {
        return GetResourceManager().GetString(StringPool.GetString(313708321), akge);
    }
    public static string ResourceString313708541() {
        return GetResourceManager().GetString(StringPool.GetString(313708541), akge);
    }
    public static string ResourceString313708524() {
        return GetResourceManager().GetString(StringPool.GetString(313708524), akge);
    }
    public static string ResourceString313708502() {
        return GetResourceManager().GetString(StringPool.GetString(313708502), akge);
    }
    public static string ResourceString313708485() {
        return GetResourceManager().GetString(StringPool.GetString(313708485), akge);
    }
    public static string ResourceString313708461() {
        return GetResourceManager().GetString(StringPool.GetString(313708461), akge);
    }
    public static string ResourceString313708436() {
        return GetResourceManager().GetString(StringPool.GetString(313708436), akge);
    }
    /// <summary>
    /// The numbers here restart at 313706610, below the block just above. The class holds many such
    /// accessors, and the order in which they are declared carries no meaning in this code.
    /// </summary>
    public static string ResourceString313706610() {
        return GetResourceManager().GetString(StringPool.GetString(313706610), akge);
    }
    public static string ResourceString313706589() {
        return GetResourceManager().GetString(StringPool.GetString(313706589), akge);
    }
    public static string ResourceString313706548() {
        return GetResourceManager().GetString(StringPool.GetString(313706548), akge);
    }
    public static string ResourceString313706533() {
        return GetResourceManager().GetString(StringPool.GetString(313706533), akge);
    }
    public static string ResourceString313706509() {
        return GetResourceManager().GetString(StringPool.GetString(313706509), akge);
    }
    public static string ResourceString313706728() {
        return GetResourceManager().GetString(StringPool.GetString(313706728), akge);
    }
    public static string ResourceString313706691() {
        return GetResourceManager().GetString(StringPool.GetString(313706691), akge);
    }
    public static string ResourceString313706668() {
        return GetResourceManager().GetString(StringPool.GetString(313706668), akge);
    }
    public static string ResourceString313706644() {
        return GetResourceManager().GetString(StringPool.GetString(313706644), akge);
    }
    /// <summary>
    /// This accessor reaches the resource the same way as all the others. To check which text a
    /// screen or message shows, follow 313706876 through the pool and then look up the name it
    /// yields with the manager.
    /// </summary>
    public static string ResourceString313706876() {
        return GetResourceManager().GetString(StringPool.GetString(313706876), akge);
    }
    public static string ResourceString313706841() {
        return GetResourceManager().GetString(StringPool.GetString(313706841), akge);
    }
    public static string ResourceString313706821() {
        return GetResourceManager().GetString(StringPool.GetString(313706821), akge);
    }
    public static string ResourceString313706801() {
        return GetResourceManager().GetString(StringPool.GetString(313706801), akge);
    }
    public static string ResourceString313706781() {
        return GetResourceManager().GetString(StringPool.GetString(313706781), akge);
    }
    public static string ResourceString313706753() {
        return GetResourceManager().GetString(StringPool.GetString(313706753), akge);
    }
    /// <summary>
    /// Near the end of the class the pattern still holds: ResourceString313706981 passes 313706981
    /// to the pool and hands the resulting name, with akge, to the manager's GetString.
    /// </summary>
    public static string ResourceString313706981() {
        return GetResourceManager().GetString(StringPool.GetString(313706981), akge);
    }
    public static string ResourceString313706961() {
        return GetResourceManager().GetString(StringPool.GetString(313706961), akge);
    }
    /// <summary>
    /// ResourceString313706928 is the last accessor in this declaration. Like every one before it,
    /// it keeps no state, takes no input, and returns the manager's answer for the pool's name for
    /// its number, unchanged.
    /// </summary>
    public static string ResourceString313706928() {
        return GetResourceManager().GetString(StringPool.GetString(313706928), akge);
    }
}
