/*
 * Holds one support-generation profile: a flat set of point-placement options plus fourteen
 * per-structure settings objects, together with the logic to create, copy, upgrade, describe,
 * render and save it. The Guid constructor fills placement defaults and then passes a size preset
 * into ApplyDimensions, which derives the diameters and lengths of every structure from three
 * numbers. The parameterless constructor keeps only the field initializers; XmlSerializer uses it
 * when reading a profile back. For profiles whose Version is below 2, UpgradeToVersion2 copies the
 * flat top-level dimension values into the settings objects. The Get* helpers pick the settings
 * object that matches SupportStructureType, and RenderIcon builds a thumbnail from the stored
 * image bytes plus overlays.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MiteZa.fsettings
{
    /// <summary>
    /// Public fields such as Version and the settings objects are written to XML along with the
    /// public read/write properties, so any of them that is renamed changes the stored format.
    /// </summary>
    [Serializable()]
    public sealed class SupportProfile: PlatformBase
    {
        // used for upgrading in the future	
        public int Version = 1;
        /// <summary>
        /// Each private field below backs exactly one public property. Its initializer is the value
        /// a profile keeps when it is built with the parameterless constructor and nothing
        /// overwrites it. The Guid constructor replaces several of these values, for example
        /// PointSampling goes from Grid to Random and PointPlacement from SurfacesOnly to
        /// CreasesAndSurfaces.
        /// </summary>
        private bool idefault;
        private Guid iid;
        private Guid imachineid;
        private string iSUniqueKey;
        private string iSBadge;
        private string iSBadgeBgColor;
        private string iSBadgeTextColor;
        private string iName;
        private bool iarchived;
        private bool ilocked;
        private Byte[] iImage;
        /// <summary>
        /// UpgradeToVersion2 divides this value by 100, so 100 counts as the neutral factor in its
        /// density formula.
        /// </summary>
        private float idensity = 100;
        private SupportStructureType isupportstructuretype;
        private SupportFootType isupportfoottype = MiteZa.fsettings.SupportFootType.None;
        private string ipointfilterformula = string.Empty;
        private bool izminima = true;
        private float izminimatipmultiplier = 1.2f;
        private bool icriticalsurface = true;
        private float icriticalsurfacedensity = 2;
        private PointSampling ipointsampling = MiteZa.fsettings.PointSampling.Grid;
        private float icriticalsurfaceoffset;
        private bool icriticalsurfacesampleborder = true;
        private float icriticalangle = 30;
        private bool iignoresmallsurfaces;
        private float iignoresmallsurfacesamount;
        private bool infccriticalsurface = true;
        private float infccriticalsurfacedensity = 2;
        private PointSampling infcpointsampling = MiteZa.fsettings.PointSampling.Grid;
        private float infccriticalsurfaceoffset;
        private bool infccriticalsurfacesampleborder;
        private float infccriticalangle = 60;
        private bool infcignoresmallsurfaces;
        private float infcignoresmallsurfacesamount;
        private bool opcrease = true;
        private float opcriticalsreasedensity = 2f;
        private bool opcreaseoffset = true;
        private float opcreaseoffsetamount = 0.5f;
        private bool opignorecrease;
        private float opignorecreasesamount;
        private float opcreaseangle = 30;
        private bool bpalowbase;
        private float bpalowbaseamount;
        private bool iinternalsupports;
        private int iinternalsupportsfeet;
        private float iinternalsupportslowerborder;
        private bool iinternalsupportslowerborderprops;
        private bool isegmentsactive;
        private int isegmentsx;
        private int isegmentsy;
        private float itipdiameter = 0.5f;
        private float idiameter = 1;
        private PointPlacement ipointplacement = MiteZa.fsettings.PointPlacement.SurfacesOnly;
        private float ifwtd = 4;
        private float ifwbd = 5;
        private bool ifwabp;
        private float ifwdw = 2;
        private bool ifwud = true;
        private float ijm = 1.2f;
        private float icbd = 0.1f;
        private float icd = 0.4F;
        private float ifh = 1f;
        private float itbl = 4f;
        /// <summary>
        /// Each settings object is created by its field initializer, so both constructors start
        /// with an instance of every one. ApplyDimensions overwrites most of them, and CloneProfile
        /// replaces all fourteen with Clone() results.
        /// </summary>
        public MiteZa.objects.FSupportSingleSettings SupportSingleSetting = new MiteZa.objects.FSupportSingleSettings();
        public MiteZa.objects.FSupportLatticeSettings SupportLatticeSetting = new MiteZa.objects.FSupportLatticeSettings();
        public MiteZa.objects.FSupportTreeSettings SupportTreeSetting = new MiteZa.objects.FSupportTreeSettings();
        public MiteZa.objects.FSupportInternalSettings SupportInternalSetting = new MiteZa.objects.FSupportInternalSettings();
        public MiteZa.objects.FSupportInternalTreeSettings SupportInternalTreeSetting = new MiteZa.objects.FSupportInternalTreeSettings();
        public MiteZa.objects.FSupportBasePlateSetting SupportBasePlateSetting = new MiteZa.objects.FSupportBasePlateSetting();
        public MiteZa.objects.FSupportBaseConnectorSettings SupportBaseConnectorSetting = new MiteZa.objects.FSupportBaseConnectorSettings();
        public MiteZa.objects.FDrainageHoleSettings DrainageHoleSettings = new MiteZa.objects.FDrainageHoleSettings();
        public MiteZa.objects.FSupportFeetConnectorSettings SupportFeetConnectorSettings = new MiteZa.objects.FSupportFeetConnectorSettings();
        public MiteZa.objects.FSupportBasicSettings SupportBasicSettings = new MiteZa.objects.FSupportBasicSettings();
        public MiteZa.objects.FSupportInternalPropSettings SupportInternalPropSettings = new MiteZa.objects.FSupportInternalPropSettings();
        public MiteZa.objects.FSupportCrossSettings SupportCrossSettings = new MiteZa.objects.FSupportCrossSettings();
        public MiteZa.objects.FSupportLargeLatticeSettings SupportLargeLatticeSettings = new MiteZa.objects.FSupportLargeLatticeSettings();
        public MiteZa.objects.FSupportLatticeSplitSettings SupportLatticeSplitSetting = new MiteZa.objects.FSupportLatticeSplitSettings();
        /// <summary>
        /// The order of steps matters. The image is rendered first, while SImage is still null, so
        /// RenderIcon uses the IconCache fallback. Then the identity, name and placement defaults
        /// are set, and the dimensions are derived last from the default preset.
        /// </summary>
        public SupportProfile(Guid mid)
        {
            // At size 150 RenderIcon returns the decoded or fallback bitmap itself, without
            // resizing or overlays. Its PNG encoding therefore becomes the stored SImage.
            SKBitmap tintbm = RenderIcon(150, false);
            MemoryStream ms = new MemoryStream();
            tintbm.Encode(SKEncodedImageFormat.Png, 100).SaveTo(ms);
            SImage = ms.ToArray();

            // Every profile built this way gets a fresh random id. SMachineId ties the profile to
            // the caller's machine id.
            SId = Guid.NewGuid();
            SMachineId = mid;
            SName = "New Support Profile";
            Density = 100;
            CriticalAngle = 30;
            CreaseOffset = true;
            CreaseOffsetAmount = 0.5f;
            PointPlacement = PointPlacement.CreasesAndSurfaces;
            PointSampling = PointSampling.Random;
            PlaceAboveBase = true;
            PlaceAboveBaseAmount = 8;
            StructureSegments = false;
            StructureSegmentsX = 2;
            StructureSegmentsY = 2;
            InternalSupports = true;
            InternalSupportsLowerBorder = 10;
            InternalSupportsLowerBorderProps = true;
            InternalSupportFeetCount = 3;
            // The preset's Y goes in as the tip diameter, X as the middle diameter and Z as the
            // foot height, matching the parameter order of ApplyDimensions.
            var lhs = CreateDefaultDimensions();
            ApplyDimensions(lhs.Y, lhs.X, lhs.Z);
            // Setting Version to 2 last marks the profile as already using the per-structure
            // layout, so a later UpgradeToVersion2 call leaves it untouched.
            Version = 2;
        }

        /// <summary>
        /// XmlSerializer needs this constructor to create an instance before it fills properties
        /// from XML. SId, SMachineId and SName keep their default values, and Version stays 1.
        /// </summary>
        public SupportProfile()
        {

        }
        /// <summary>
        /// Default adds the " (default)" suffix in GetName and the star overlay in RenderIcon.
        /// CloneProfile always sets it to false on the copy.
        /// </summary>
        public bool Default
        {
            get { return idefault; }
            set { idefault = value; }
        }
        public Guid SId
        {
            get { return iid; }
            set { iid = value; }
        }
        public Guid SMachineId
        {
            get { return imachineid; }
            set { imachineid = value; }
        }
        public string SUniqueKey
        {
            get { return iSUniqueKey; }
            set { iSUniqueKey = value; }
        }
        /// <summary>
        /// Any non-empty SBadge makes RenderIcon draw a coloured strip with the trimmed text. Both
        /// colours are read through SkiaHelpers.ParseColor.
        /// </summary>
        public string SBadge
        {
            get { return iSBadge; }
            set { iSBadge = value; }
        }
        public string SBadgeBgColor
        {
            get { return iSBadgeBgColor; }
            set { iSBadgeBgColor = value; }
        }
        public string SBadgeTextColor
        {
            get { return iSBadgeTextColor; }
            set { iSBadgeTextColor = value; }
        }
        public string SName
        {
            get { return iName; }
            set { iName = value; }
        }
        public bool SArchived
        {
            get { return iarchived; }
            set { iarchived = value; }
        }
        /// <summary>
        /// SLocked adds the corner overlay in RenderIcon. A takeover clone resets it to false on
        /// the copy.
        /// </summary>
        public bool SLocked
        {
            get { return ilocked; }
            set { ilocked = value; }
        }
        /// <summary>
        /// RenderIcon decodes these bytes with SKBitmap.Decode. When the value is null, RenderIcon
        /// draws the IconCache fallback instead.
        /// </summary>
        public Byte[] SImage
        {
            get { return iImage; }
            set { iImage = value; }
        }
        /// <summary>
        /// Density is read as a percentage in UpgradeToVersion2; 100 leaves its density formula
        /// unscaled.
        /// </summary>
        public float Density
        {
            get { return idensity; }
            set { idensity = value; }
        }
        /// <summary>
        /// This value selects which settings object GetTopDiameter, GetMiddleDiameter,
        /// GetFootHeight, GetStructureLabel and GetStructureIcon read. It also selects which branch
        /// UpgradeToVersion2 fills.
        /// </summary>
        public SupportStructureType SupportStructureType
        {
            get { return isupportstructuretype; }
            set { isupportstructuretype = value; }
        }
        public SupportFootType SupportFootType
        {
            get { return isupportfoottype; }
            set { isupportfoottype = value; }
        }
        public string PointFilterFormula
        {
            get { return ipointfilterformula; }
            set { ipointfilterformula = value; }
        }
        public bool ZMinima
        {
            get { return izminima; }
            set { izminima = value; }
        }
        public float ZMinimaTipMultiplier
        {
            get { return izminimatipmultiplier; }
            set { izminimatipmultiplier = value; }
        }
        public bool CriticalSurface
        {
            get { return icriticalsurface; }
            set { icriticalsurface = value; }
        }
        public float CriticalSurfaceDensity
        {
            get { return icriticalsurfacedensity; }
            set { icriticalsurfacedensity = value; }
        }
        /// <summary>
        /// UpgradeToVersion2 copies this value into NonCriticalSurfacePointSampling, so both
        /// sampling modes match after an upgrade.
        /// </summary>
        public PointSampling PointSampling
        {
            get { return ipointsampling; }
            set { ipointsampling = value; }
        }
        public float CriticalSurfaceOffset
        {
            get { return icriticalsurfaceoffset; }
            set { icriticalsurfaceoffset = value; }
        }
        public bool CriticalSurfaceSampleBorder
        {
            get { return icriticalsurfacesampleborder; }
            set { icriticalsurfacesampleborder = value; }
        }
        public float CriticalAngle
        {
            get { return icriticalangle; }
            set { icriticalangle = value; }
        }
        public bool IgnoreSmallSurfaces
        {
            get { return iignoresmallsurfaces; }
            set { iignoresmallsurfaces = value; }
        }
        public float IgnoreSmallSurfacesAmount
        {
            get { return iignoresmallsurfacesamount; }
            set { iignoresmallsurfacesamount = value; }
        }
        public bool NonCriticalSurface
        {
            get { return infccriticalsurface; }
            set { infccriticalsurface = value; }
        }
        public float NonCriticalSurfaceDensity
        {
            get { return infccriticalsurfacedensity; }
            set { infccriticalsurfacedensity = value; }
        }
        public PointSampling NonCriticalSurfacePointSampling
        {
            get { return infcpointsampling; }
            set { infcpointsampling = value; }
        }
        public float NonCriticalSurfaceOffset
        {
            get { return infccriticalsurfaceoffset; }
            set { infccriticalsurfaceoffset = value; }
        }
        public bool NonCriticalSurfaceSampleBorder
        {
            get { return infccriticalsurfacesampleborder; }
            set { infccriticalsurfacesampleborder = value; }
        }
        public float NonCriticalAngle
        {
            get { return infccriticalangle; }
            set { infccriticalangle = value; }
        }
        public bool NonCriticalSurfaceIgnoreSmall
        {
            get { return infcignoresmallsurfaces; }
            set { infcignoresmallsurfaces = value; }
        }
        public float NonCriticalSurfaceMinSize
        {
            get { return infcignoresmallsurfacesamount; }
            set { infcignoresmallsurfacesamount = value; }
        }
        public bool Crease
        {
            get { return opcrease; }
            set { opcrease = value; }
        }
        public float CreaseDensity
        {
            get { return opcriticalsreasedensity; }
            set { opcriticalsreasedensity = value; }
        }
        public bool CreaseOffset
        {
            get { return opcreaseoffset; }
            set { opcreaseoffset = value; }
        }
        public float CreaseOffsetAmount
        {
            get { return opcreaseoffsetamount; }
            set { opcreaseoffsetamount = value; }
        }
        public bool IgnoreSmallCreases
        {
            get { return opignorecrease; }
            set { opignorecrease = value; }
        }
        public float IgnoreSmallCreasesAmount
        {
            get { return opignorecreasesamount; }
            set { opignorecreasesamount = value; }
        }
        public float CreaseAngle
        {
            get { return opcreaseangle; }
            set { opcreaseangle = value; }
        }
        /// <summary>
        /// GetPlacementLabel reads PlaceAboveBase and PlaceAboveBaseAmount; only when the flag is
        /// true does the label include the amount.
        /// </summary>
        public bool PlaceAboveBase
        {
            get { return bpalowbase; }
            set { bpalowbase = value; }
        }
        public float PlaceAboveBaseAmount
        {
            get { return bpalowbaseamount; }
            set { bpalowbaseamount = value; }
        }
        public bool InternalSupports
        {
            get { return iinternalsupports; }
            set { iinternalsupports = value; }
        }
        public int InternalSupportFeetCount
        {
            get { return iinternalsupportsfeet; }
            set { iinternalsupportsfeet = value; }
        }
        public float InternalSupportsLowerBorder
        {
            get { return iinternalsupportslowerborder; }
            set { iinternalsupportslowerborder = value; }
        }
        public bool InternalSupportsLowerBorderProps
        {
            get { return iinternalsupportslowerborderprops; }
            set { iinternalsupportslowerborderprops = value; }
        }
        public bool StructureSegments
        {
            get { return isegmentsactive; }
            set { isegmentsactive = value; }
        }
        public int StructureSegmentsX
        {
            get { return isegmentsx; }
            set { isegmentsx = value; }
        }
        public int StructureSegmentsY
        {
            get { return isegmentsy; }
            set { isegmentsy = value; }
        }
        /// <summary>
        /// Together with Density, TipDiameter feeds the density formula in UpgradeToVersion2, which
        /// also copies it into the DiameterTop values of the settings objects.
        /// </summary>
        public float TipDiameter
        {
            get { return itipdiameter; }
            set { itipdiameter = value; }
        }
        public float Diameter
        {
            get { return idiameter; }
            set { idiameter = value; }
        }
        /// <summary>
        /// UpgradeToVersion2 derives the Crease and CriticalSurface flags from PointPlacement.
        /// </summary>
        public PointPlacement PointPlacement
        {
            get { return ipointplacement; }
            set { ipointplacement = value; }
        }
        public float FootDiameterTop
        {
            get { return ifwtd; }
            set { ifwtd = value; }
        }
        public float FootDiameterBottom
        {
            get { return ifwbd; }
            set { ifwbd = value; }
        }
        /// <summary>
        /// UpgradeToVersion2 maps this flag to SupportFootType: true becomes BasePlate and false
        /// becomes None.
        /// </summary>
        public bool FootAddBaseplate
        {
            get { return ifwabp; }
            set { ifwabp = value; }
        }
        public float DiameterWideningFactor
        {
            get { return ifwdw; }
            set { ifwdw = value; }
        }
        public bool FootAbsoluteFootSizes
        {
            get { return ifwud; }
            set { ifwud = value; }
        }
        public float TopBeamJointMultiplier
        {
            get { return ijm; }
            set { ijm = value; }
        }
        public float TipContactDepth
        {
            get { return icbd; }
            set { icbd = value; }
        }
        public float TipBeamDiameter
        {
            get { return icd; }
            set { icd = value; }
        }
        public float FootHeight
        {
            get { return ifh; }
            set { ifh = value; }
        }
        public float TopBeamLength
        {
            get { return itbl; }
            set { itbl = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, so value fields and strings start out equal to the
        /// source's. Reference fields such as the SImage byte array point to the same objects as
        /// the source, apart from the fourteen settings objects, which are replaced below. The copy
        /// gets a new id, the given machine id and the name suffix, and it is never the default
        /// profile.
        /// </summary>
        public SupportProfile CloneProfile(Guid mid, bool takeover, string namesuffix)
        {
            SupportProfile sp = (SupportProfile)this.MemberwiseClone();
            sp.SId = Guid.NewGuid();
            // With a null SName, C# string concatenation treats the null as empty, so the copy's
            // name becomes just the suffix.
            sp.SName += namesuffix;
            sp.SMachineId = mid;
            sp.Default = false;
            // Only a takeover copy is unlocked. Without takeover the copy keeps the source's
            // SLocked value, and the source itself is never changed.
            if (takeover)
            {
                if (SLocked)
                {
                    sp.SLocked = false;
                }
            }
            // Each of the fourteen settings objects is replaced by its own Clone() result, in
            // place of the reference MemberwiseClone copied from the source.
            sp.SupportSingleSetting = (MiteZa.objects.FSupportSingleSettings)SupportSingleSetting.Clone();
            sp.SupportLatticeSetting = (MiteZa.objects.FSupportLatticeSettings)SupportLatticeSetting.Clone();
            sp.SupportTreeSetting = (MiteZa.objects.FSupportTreeSettings)SupportTreeSetting.Clone();
            sp.SupportInternalSetting = (MiteZa.objects.FSupportInternalSettings)SupportInternalSetting.Clone();
            sp.SupportInternalTreeSetting = (MiteZa.objects.FSupportInternalTreeSettings)SupportInternalTreeSetting.Clone();
            sp.SupportBasePlateSetting = (MiteZa.objects.FSupportBasePlateSetting)SupportBasePlateSetting.Clone();
            sp.SupportLatticeSplitSetting = (MiteZa.objects.FSupportLatticeSplitSettings)SupportLatticeSplitSetting.Clone();

            sp.DrainageHoleSettings = (MiteZa.objects.FDrainageHoleSettings)DrainageHoleSettings.Clone();
            sp.SupportBaseConnectorSetting = (MiteZa.objects.FSupportBaseConnectorSettings)SupportBaseConnectorSetting.Clone();
            sp.SupportFeetConnectorSettings = (MiteZa.objects.FSupportFeetConnectorSettings)SupportFeetConnectorSettings.Clone();
            sp.SupportBasicSettings = (MiteZa.objects.FSupportBasicSettings)SupportBasicSettings.Clone();
            sp.SupportInternalPropSettings = (MiteZa.objects.FSupportInternalPropSettings)SupportInternalPropSettings.Clone();
            sp.SupportCrossSettings = (MiteZa.objects.FSupportCrossSettings)SupportCrossSettings.Clone();
            sp.SupportLargeLatticeSettings = (MiteZa.objects.FSupportLargeLatticeSettings)SupportLargeLatticeSettings.Clone();
            return sp;
        }

        // Other names callers use for CloneProfile, RenderIcon and UpgradeToVersion2.
        public SupportProfile CloneForMachine(Guid mid, bool takeover, string namesuffix) => CloneProfile(mid, takeover, namesuffix);

        public SupportProfile Duplicate(Guid mid, bool takeover, string namesuffix) => CloneProfile(mid, takeover, namesuffix);

        public SKBitmap RenderPreview(int size, bool numbering) => RenderIcon(size, numbering);

        /// <summary>
        /// After the first upgrade, Version is 2, so further calls change nothing.
        /// </summary>
        public void Upgrade() => UpgradeToVersion2();

        /// <summary>
        /// Example: a default profile named "Fine" returns "Fine (default)", while a non-default
        /// one returns "Fine".
        /// </summary>
        public string GetName()
        {
            if (Default)
            {
                return SName + " (default)";
            }
            return SName;
        }

        /// <summary>
        /// Guid.ToString() with no argument gives the hyphenated 32-hex-digit form.
        /// </summary>
        public string GetId()
        {
            return SId.ToString();
        }

        // called to mitigate versions
        public void UpgradeToVersion2()
        {
            // The whole migration runs at most once per profile, because Version is set to 2
            // before any other change.
            if (Version<2)
            {
                // we reset to version 2
                Version = 2;

                // update the density from nozzle size to critical surface density and critical line density
                float mdensity = (float)TipDiameter*4 / (Density / 100f);

                // Crease becomes true only for CreasesAndSurfaces or CreasesOnly; CriticalSurface
                // becomes true only for CreasesAndSurfaces or SurfacesOnly.
                Crease = PointPlacement == PointPlacement.CreasesAndSurfaces || PointPlacement == PointPlacement.CreasesOnly;
                CreaseDensity = mdensity;
                CriticalSurfaceDensity = mdensity;
                CriticalSurface = PointPlacement == PointPlacement.CreasesAndSurfaces || 
                    PointPlacement == PointPlacement.SurfacesOnly;
                CriticalSurfaceSampleBorder = true;
                CriticalSurfaceOffset = 0;
                
                // Non-critical sampling gets five times the critical density, for example 2 gives
                // 10. It starts disabled, with small-surface filtering on at a minimum size of 10.
                NonCriticalSurfaceDensity = mdensity * 5;
                NonCriticalSurface = false;
                NonCriticalSurfaceOffset = 0;
                NonCriticalSurfaceSampleBorder = false;
                NonCriticalSurfaceMinSize = 10;
                NonCriticalSurfaceIgnoreSmall = true;
                NonCriticalSurfacePointSampling = PointSampling;

                // set lattice split setting new values
                if (SupportLatticeSplitSetting == null)
                {
                    // The object is created when absent, so the unconditional copies below always
                    // have a target.
                    SupportLatticeSplitSetting = new MiteZa.objects.FSupportLatticeSplitSettings();
                }

                // These copies run for every structure type, so SplitScaffolding profiles are
                // fully migrated by this block alone.
                SupportLatticeSplitSetting.DiameterTop = TipDiameter;
                SupportLatticeSplitSetting.TipBeamDiameter = TipBeamDiameter;
                SupportLatticeSplitSetting.TipContactDepth = TipContactDepth;
                SupportLatticeSplitSetting.DiameterFootBottom = FootDiameterBottom;
                SupportLatticeSplitSetting.DiameterFootTop = FootDiameterTop;
                SupportLatticeSplitSetting.FootHeight = FootHeight;
                SupportLatticeSplitSetting.UseAbsoluteFootDiameters = FootAbsoluteFootSizes;
                SupportLatticeSplitSetting.Diameter = Diameter;
                SupportLatticeSplitSetting.TopJointThicknessMultiplier = TopBeamJointMultiplier;
                SupportLatticeSplitSetting.DiameterScaleFactor = DiameterWideningFactor;
                SupportLatticeSplitSetting.TopBeamLength = TopBeamLength;

                // This if/else replaces any earlier SupportFootType, so a migrated profile can
                // only end up with BasePlate or None.
                if ( FootAddBaseplate )
                {
                    SupportFootType = MiteZa.fsettings.SupportFootType.BasePlate;
                }
                else
                {
                    SupportFootType = MiteZa.fsettings.SupportFootType.None;
                }

                // Only SinglePoles, CrossSupport and Lattice get further copies. Any other
                // structure type keeps the settings values it already had, apart from the lattice
                // split block above.
                if (SupportStructureType == SupportStructureType.SinglePoles)
                {
                    SupportSingleSetting.DiameterBottom = Diameter;
                    SupportSingleSetting.DiameterTop = TipDiameter;
                    SupportSingleSetting.DiameterMiddle = Diameter;
                    SupportSingleSetting.DiameterFootBottom = FootDiameterBottom;
                    SupportSingleSetting.DiameterFootTop = FootDiameterTop;
                    SupportSingleSetting.FootHeight = FootHeight;
                    SupportSingleSetting.TipBeamDiameter = TipBeamDiameter;
                    SupportSingleSetting.TipContactDepth = TipContactDepth;

                    // In the SinglePoles branch the internal-support settings also take their
                    // diameters and tip values from the flat fields.
                    SupportInternalSetting.DiameterBottom = Diameter;
                    SupportInternalSetting.DiameterTop = TipDiameter;
                    SupportInternalSetting.DiameterMiddle = Diameter;
                    
                    SupportInternalSetting.TipBeamDiameter = TipBeamDiameter;
                    SupportInternalSetting.TipContactDepth = TipContactDepth;
                    SupportInternalSetting.TipFootBeamDiameter = TipBeamDiameter;
                    SupportInternalSetting.DiameterBottom = (float)TipBeamDiameter * 1.2f;
                }
                else if (SupportStructureType == SupportStructureType.CrossSupport)
                {
                    // Only the tip-related values go to the cross settings; their other values are
                    // left as they were.
                    SupportCrossSettings.TipBeamDiameter = TipBeamDiameter;
                    SupportCrossSettings.DiameterTop = TipDiameter;
                    SupportCrossSettings.TipContactDepth = TipContactDepth;
                }
                else if (SupportStructureType == SupportStructureType.Lattice)
                {
                    SupportLatticeSetting.Diameter = Diameter;
                    SupportLatticeSetting.DiameterTop = TipDiameter;
                    SupportLatticeSetting.FootHeight = FootHeight;
                    SupportLatticeSetting.DiameterFootBottom = FootDiameterBottom;
                    SupportLatticeSetting.DiameterFootTop = FootDiameterTop;
                    SupportLatticeSetting.TipBeamDiameter = TipBeamDiameter;
                    SupportLatticeSetting.TipContactDepth = TipContactDepth;
                }
            }
        }
        /// <summary>
        /// GetIcon never adds the numbering overlay. At sizes other than 150 it still draws the
        /// default, lock and badge overlays.
        /// </summary>
        public SKBitmap GetIcon(int size)
        {
            return RenderIcon(size, false);
        }
        /// <summary>
        /// The result comes from a chain of sources: SImage bytes first, then the IconCache
        /// fallback, then a blank bitmap. Any size other than 150 is redrawn into a new square
        /// bitmap, with overlays for sizes above 48 and the badge strip at any such size.
        /// </summary>
        public SKBitmap RenderIcon(int size, bool numbering)
        {
            SKBitmap originalBitmap = null;
            if (SImage != null)
            {
                originalBitmap = SKBitmap.Decode(SImage);
            }
            else
            {
                // The IconCache fallback is requested at the target size, so a missing SImage does
                // not need scaling from a fixed size.
                originalBitmap = IconCache.GetIcon(typeof(GridPlotDrawing), size);
            }

            if (originalBitmap == null)
            {
                // The blank bitmap keeps the steps below working when neither SImage nor the cache
                // produced an image.
                originalBitmap = new SKBitmap(size, size);
            }

            // resize original image to current size
            if (size == 150)
            {
                // At size 150 the original is returned as is: no scaling, no overlays, no badge.
                // The caller then owns this bitmap, since it is not disposed here.
                return originalBitmap;
            }

            SKBitmap resizedBitmap = SkiaHelpers.CreateBlankBitmap(size, size);

            using (SKCanvas canvas = new SKCanvas(resizedBitmap))
            {
                using (SKPaint paint = new SKPaint())
                {
                    paint.FilterQuality = SKFilterQuality.High;
                    paint.IsAntialias = true;

                    var rectdest = new SKRect(0, 0, size, size);
                    // The original is stretched to fill the whole size-by-size square with
                    // high-quality filtering, whatever its own dimensions are.
                    canvas.DrawBitmap(originalBitmap, rectdest, paint);

                    // The numbering, default and lock overlays are drawn only when size is above
                    // 48. For example, a 48-pixel icon gets none of them.
                    if (size > 48)
                    {
                        if (numbering)
                        {
                            SKBitmap cbitmap = IconCache.GetIcon(typeof(CurveSampleView), null);

                            // The numbering icon sits in the bottom-right corner. Its right and
                            // bottom edges are inset by 3 pixels while the left and top edges are
                            // not. For size 64 and a 16-pixel icon the rectangle is 48..61, so the
                            // icon is drawn 13 pixels wide.
                            var rectdestr = new SKRect(size - cbitmap.Width, size - cbitmap.Height, size - 3, size - 3);
                            canvas.DrawBitmap(cbitmap, rectdestr, paint);
                        }

                        if (Default)
                        {
                            // draw an icon in the right upper corner now
                            SKBitmap tbitmap = IconCache.GetIcon(typeof(StarIcon), null);

                            // The star keeps its own size and is inset 3 pixels from the top-right
                            // corner.
                            var rectdestt = new SKRect(size - tbitmap.Width - 3, 3, size - 3, 3 + tbitmap.Height);
                            canvas.DrawBitmap(tbitmap, rectdestt, paint);
                        }

                        if (SLocked)
                        {
                            SKBitmap sbitmap = IconCache.GetIcon(typeof(CircleGeometryScene), null);

                            // The lock icon keeps its own size and is inset 3 pixels from the
                            // top-left corner.
                            var rects = new SKRect(3, 3, sbitmap.Width + 3, 3 + sbitmap.Height);
                            canvas.DrawBitmap(sbitmap, rects);
                        }
                    }
                }
                // The badge is drawn for any non-empty SBadge, including sizes of 48 and below,
                // because it sits outside the size check.
                if ( !string.IsNullOrEmpty(SBadge) )
                {
                    var bgcolor = SkiaHelpers.ParseColor(SBadgeBgColor);
                    var txtcolor = SkiaHelpers.ParseColor(SBadgeTextColor);
                    var txt = SBadge.Trim();
                    // The strip covers the bottom quarter of the icon. With integer division, size
                    // 64 gives a strip from y 48 to 64, and size 50 gives 150/4 = 37.
                    var bb = new SKRect(0, 3 * size/4, size, size);
                    using (SKPaint paintr = new SKPaint())
                    {
                        paintr.Style = SKPaintStyle.Fill;
                        paintr.Color = bgcolor;
                        canvas.DrawRect(bb, paintr);
                    } 
                    using (SKPaint paintl = new SKPaint())
                    {
                        paintl.Color = SKColors.Black;
                        paintl.IsAntialias = true;
                        // A black line at the strip's top edge separates the badge from the image
                        // above it.
                        canvas.DrawLine(0, 3 * size / 4, size, 3 * size / 4, paintl);
                    } 
                    SkiaHelpers.DrawTextFitted(canvas, txt, UiTheme.GetFont(txt), txtcolor, bb, 4, true);
                }
            }

            // Only the resized copy leaves this method, so the source bitmap is disposed here.
            // This includes a decoded SImage and an IconCache result.
            originalBitmap.Dispose();

            return resizedBitmap;
        }

        /// <summary>
        /// Each of the four known structure types maps to a localized string. Any other value
        /// returns the literal "Unknown type", which is not localized.
        /// </summary>
        public string GetStructureLabel()
        {
            switch (SupportStructureType)
            {
                case MiteZa.fsettings.SupportStructureType.SplitScaffolding:
                    {
                        return ResourceStrings.LocalizedString1862();
                    }

                case MiteZa.fsettings.SupportStructureType.SinglePoles:
                    {
                        return ResourceStrings.LocalizedString0842();
                    }

                case MiteZa.fsettings.SupportStructureType.Lattice:
                    {
                        return ResourceStrings.LocalizedString322();
                    }

                case MiteZa.fsettings.SupportStructureType.CrossSupport:
                    {
                        return ResourceStrings.ResourceString036();
                    }
            }

            return "Unknown type";
        }

        /// <summary>
        /// A structure type not handled by the switch gets the EmptyDemo icon at the requested
        /// size.
        /// </summary>
        public SKBitmap GetStructureIcon(int size)
        {
            switch (SupportStructureType)
            {
                case MiteZa.fsettings.SupportStructureType.SplitScaffolding:
                    {
                        return IconCache.GetIcon(typeof(RectanglesScene), size);
                    }

                case MiteZa.fsettings.SupportStructureType.SinglePoles:
                    {
                        return IconCache.GetIcon(typeof(BorderDrawing), size);
                    }

                case MiteZa.fsettings.SupportStructureType.Lattice:
                    {
                        return IconCache.GetIcon(typeof(CrossBracedFrame), size);
                    }

                case MiteZa.fsettings.SupportStructureType.CrossSupport:
                    {
                        return IconCache.GetIcon(typeof(TrapezoidSample), size);
                    }
            }

            return IconCache.GetIcon(typeof(EmptyDemo), size);
        }

        /// <summary>
        /// GetTopDiameter reads from the settings object of the current structure type. A type the
        /// switch does not handle falls back to the lattice split settings, the same source as
        /// SplitScaffolding.
        /// </summary>
        public float GetTopDiameter()
        {
            switch (SupportStructureType)
            {
                case MiteZa.fsettings.SupportStructureType.SplitScaffolding:
                    {
                        return SupportLatticeSplitSetting.DiameterTop;
                    }

                case MiteZa.fsettings.SupportStructureType.SinglePoles:
                    {
                        return SupportSingleSetting.DiameterTop;
                    }

                case MiteZa.fsettings.SupportStructureType.Lattice:
                    {
                        return SupportLatticeSetting.DiameterTop;
                    }

                case MiteZa.fsettings.SupportStructureType.CrossSupport:
                    {
                        return SupportCrossSettings.DiameterTop;
                    }
            }

            return SupportLatticeSplitSetting.DiameterTop;
        }

        /// <summary>
        /// For CrossSupport the middle value is CrossWidth, because the cross settings are read
        /// here for width rather than a diameter.
        /// </summary>
        public float GetMiddleDiameter()
        {
            switch (SupportStructureType)
            {
                case MiteZa.fsettings.SupportStructureType.SplitScaffolding:
                    {
                        return SupportLatticeSplitSetting.Diameter;
                    }

                case MiteZa.fsettings.SupportStructureType.SinglePoles:
                    {
                        return SupportSingleSetting.DiameterMiddle;
                    }

                case MiteZa.fsettings.SupportStructureType.Lattice:
                    {
                        return SupportLatticeSetting.Diameter;
                    }

                case MiteZa.fsettings.SupportStructureType.CrossSupport:
                    {
                        return SupportCrossSettings.CrossWidth;
                    }
            }

            return SupportLatticeSplitSetting.Diameter;
        }

        /// <summary>
        /// CrossSupport reports a foot height of 0. Any type the switch does not handle uses the
        /// lattice split value.
        /// </summary>
        public float GetFootHeight()
        {
            switch (SupportStructureType)
            {
                case MiteZa.fsettings.SupportStructureType.SplitScaffolding:
                    {
                        return SupportLatticeSplitSetting.FootHeight;
                    }

                case MiteZa.fsettings.SupportStructureType.SinglePoles:
                    {
                        return SupportSingleSetting.FootHeight;
                    }

                case MiteZa.fsettings.SupportStructureType.Lattice:
                    {
                        return SupportLatticeSetting.FootHeight;
                    }

                case MiteZa.fsettings.SupportStructureType.CrossSupport:
                    {
                        return 0;
                    }
            }

            return SupportLatticeSplitSetting.FootHeight;
        }

        /// <summary>
        /// Any foot type other than None and FeetConnector, for example BasePlate, gets the third
        /// label.
        /// </summary>
        public string GetFootLabel()
        {
            if (SupportFootType == MiteZa.fsettings.SupportFootType.None)
            {
                return ResourceStrings.GetText162();
            }
            else if (SupportFootType == MiteZa.fsettings.SupportFootType.FeetConnector)
            {
                return ResourceStrings.ResourceString315();
            }
            else
            {
                return ResourceStrings.ResourceText242();
            }
        }

        public SKBitmap GetFootIcon()
        {
            if (SupportFootType == MiteZa.fsettings.SupportFootType.None)
            {
                return IconCache.GetIcon(typeof(CirclePairIcon), null);
            }
            else if (SupportFootType == MiteZa.fsettings.SupportFootType.FeetConnector)
            {
                return IconCache.GetIcon(typeof(FrameGlyph), null);
            }
            else
            {
                return IconCache.GetIcon(typeof(EmptyDemo), null);
            }
        }

        /// <summary>
        /// With the constructor defaults (PlaceAboveBase true, amount 8) the label ends in " + 8.0
        /// mm". The "F1" format uses the current culture's decimal separator.
        /// </summary>
        public string GetPlacementLabel()
        {
            if (PlaceAboveBase)
            {
                return ResourceStrings.ResourceString313697246() + " + " + PlaceAboveBaseAmount.ToString("F1") + " mm";
            }
            else
            {
                return ResourceStrings.ResourceString313697179();
            }
        }

        /// <summary>
        /// ApplyDimensions derives every structure's geometry from three inputs. Example with
        /// tdiameter 0.5, diameter 1 and fheight 1: foot top 4, foot bottom 3, single-pole bottom
        /// 1.2, top beam length 2, tip contact depth 0.05, tip beam diameter 0.35, lattice grid
        /// 3.6, and base plate height 2 with offset 1. Feet connector and lattice split settings
        /// are not touched.
        /// </summary>
        public void ApplyDimensions(float tdiameter, float diameter, float fheight)
        {
            float ffheight = fheight;
            // The foot top is always one unit wider than the foot bottom: 3*diameter+1 against
            // 3*diameter.
            float fdiameteftop = diameter * 3.0f + 1.0f;
            float fdiameteftbottom = diameter * 3.0f;
            // cratio scales the top diameter into the tip contact depth, and ddratio scales it
            // into the tip beam diameter.
            float cratio = 0.1f;
            float ddratio = 0.7f;
            MiteZa.objects.FSupportGeometryType sgt = MiteZa.objects.FSupportGeometryType.Cylinder;

            SupportSingleSetting.DiameterTop = tdiameter;
            SupportSingleSetting.DiameterMiddle = diameter;
            SupportSingleSetting.DiameterBottom = 1.2f * diameter;
            SupportSingleSetting.FootHeight = ffheight;
            SupportSingleSetting.DiameterFootTop = fdiameteftop;
            SupportSingleSetting.DiameterFootBottom = fdiameteftbottom;
            SupportSingleSetting.TopBeamLength = tdiameter * 4.0f;
            SupportSingleSetting.Type = sgt;
            // The ratios are applied to the DiameterTop value just assigned, so these lines must
            // stay after that assignment.
            SupportSingleSetting.TipContactDepth = cratio * SupportSingleSetting.DiameterTop;
            SupportSingleSetting.TipBeamDiameter = ddratio * SupportSingleSetting.DiameterTop;

            SupportBasicSettings.DiameterTop = tdiameter;
            SupportBasicSettings.DiameterBottom = 1.2f * diameter;
            SupportBasicSettings.FootHeight = ffheight;
            SupportBasicSettings.DiameterFootTop = fdiameteftop;
            SupportBasicSettings.DiameterFootBottom = fdiameteftbottom;
            SupportBasicSettings.Type = sgt;
            // These tip values are computed from SupportSingleSetting.DiameterTop, which is
            // correct only because the single-pole block above already set it to tdiameter.
            SupportBasicSettings.TipContactDepth = cratio * SupportSingleSetting.DiameterTop;
            SupportBasicSettings.TipBeamDiameter = ddratio * SupportSingleSetting.DiameterTop;

            SupportLatticeSetting.DiameterTop = tdiameter;
            SupportLatticeSetting.Diameter = diameter;
            SupportLatticeSetting.FootHeight = ffheight;
            SupportLatticeSetting.DiameterFootTop = fdiameteftop;
            SupportLatticeSetting.DiameterFootBottom = fdiameteftbottom;
            // Each lattice grid dimension is 3.6 times the diameter, for example 0.8 gives 2.88.
            SupportLatticeSetting.GridSizeX = 0.6f * diameter * 3 * 2;
            SupportLatticeSetting.GridSizeY = 0.6f * diameter * 3 * 2;
            SupportLatticeSetting.GridSizeZ = 0.6f * diameter * 3 * 2;
            SupportLatticeSetting.Type = sgt;
            SupportLatticeSetting.TipContactDepth = cratio * SupportLatticeSetting.DiameterTop;
            SupportLatticeSetting.TipBeamDiameter = ddratio * SupportLatticeSetting.DiameterTop;

            SupportTreeSetting.DiameterObject = tdiameter;
            SupportTreeSetting.DiameterJunction = diameter;
            SupportTreeSetting.DiameterJunction2 = 1.5f * diameter;
            SupportTreeSetting.DiameterBottom = 2 * diameter;
            SupportTreeSetting.FootHeight = ffheight;
            SupportTreeSetting.DiameterFootTop = fdiameteftop;
            SupportTreeSetting.DiameterFootBottom = fdiameteftbottom;
            // Tree distances scale with the diameter: object distance 7.2*diameter and junction
            // distance 5.4*diameter, for example 7.2 and 5.4 for a diameter of 1.
            SupportTreeSetting.DistanceObject = 1.2f * diameter * 3.0f * 2;
            SupportTreeSetting.DistanceJunction = 1.2f * diameter * 3.0f * 1.5f;
            SupportTreeSetting.Type = sgt;
            SupportTreeSetting.TipContactDepth = cratio * SupportTreeSetting.DiameterObject;
            SupportTreeSetting.TipBeamDiameter = ddratio * SupportTreeSetting.DiameterObject;

            SupportInternalSetting.DiameterTop = tdiameter;
            SupportInternalSetting.DiameterMiddle = diameter;
            // The internal bottom diameter equals the tip diameter rather than the middle
            // diameter, so the foot beam computed below also scales with tdiameter.
            SupportInternalSetting.DiameterBottom = tdiameter;
            SupportInternalSetting.Type = sgt;
            SupportInternalSetting.TipContactDepth = cratio * SupportInternalSetting.DiameterTop;
            SupportInternalSetting.TipBeamDiameter = ddratio * SupportInternalSetting.DiameterTop;
            SupportInternalSetting.TipFootBeamDiameter = ddratio * SupportInternalSetting.DiameterBottom;

            SupportInternalPropSettings.DiameterTop = tdiameter;
            SupportInternalPropSettings.Type = sgt;
            // These tip values read SupportInternalSetting.DiameterTop, which the block above has
            // just set, so this block must follow it.
            SupportInternalPropSettings.TipContactDepth = cratio * SupportInternalSetting.DiameterTop;
            SupportInternalPropSettings.TipBeamDiameter = ddratio * SupportInternalSetting.DiameterTop;

            SupportInternalTreeSetting.DiameterTop = tdiameter;
            SupportInternalTreeSetting.DiameterMiddle = diameter;
            // The internal tree is 1.5 times wider at the bottom than at the tip, and its foot
            // beam is 0.7 of that bottom width.
            SupportInternalTreeSetting.DiameterBottom = tdiameter * 1.5f;
            SupportInternalTreeSetting.Type = sgt;
            SupportInternalTreeSetting.TipContactDepth = cratio * SupportInternalTreeSetting.DiameterTop;
            SupportInternalTreeSetting.TipBeamDiameter = ddratio * SupportInternalTreeSetting.DiameterTop;
            SupportInternalTreeSetting.TipFootBeamDiameter = ddratio * SupportInternalTreeSetting.DiameterBottom;

            // The base plate is twice the foot height tall and offset by one foot height. Its hole
            // diameter equals the foot bottom diameter.
            SupportBasePlateSetting.Height = 2 * ffheight;
            SupportBasePlateSetting.Offset = ffheight;
            SupportBasePlateSetting.AddHoles = true;
            SupportBasePlateSetting.Hollow = true;
            SupportBasePlateSetting.Type = MiteZa.objects.BasePlateType.Contour_Beta;
            SupportBasePlateSetting.AddText = true;
            SupportBasePlateSetting.HoleDiameter = fdiameteftbottom;

            SupportBaseConnectorSetting.Height = 2 * ffheight;
            // The connector is four middle diameters wide and shares the base plate's height and
            // offset rule.
            SupportBaseConnectorSetting.Width = 4 * diameter;
            SupportBaseConnectorSetting.Offset = ffheight;
            SupportBaseConnectorSetting.Hollow = true;

            // Inner and outer drainage diameters are both set to three middle diameters.
            DrainageHoleSettings.DiameterInside = 3 * diameter;
            DrainageHoleSettings.DiameterOutside = 3 * diameter;

            // Cross settings are replaced with a fresh instance, so any earlier cross values are
            // discarded instead of being scaled.
            SupportCrossSettings = new MiteZa.objects.FSupportCrossSettings();

            // The large lattice uses tdiameter directly for its tip values instead of reading a
            // settings object.
            SupportLargeLatticeSettings.DiameterTop = tdiameter;
            SupportLargeLatticeSettings.ColumnThickness = diameter;
            SupportLargeLatticeSettings.FootHeight = ffheight;
            SupportLargeLatticeSettings.DiameterFootTop = fdiameteftop;
            SupportLargeLatticeSettings.DiameterFootBottom = fdiameteftbottom;
            SupportLargeLatticeSettings.TipBeamDiameter = tdiameter * ddratio;
            SupportLargeLatticeSettings.TipContactDepth = cratio * tdiameter;
        }

        /// <summary>
        /// These five presets grow from minimal to extra large. The Guid constructor uses only
        /// CreateDefaultDimensions, passing its Y, X and Z components to ApplyDimensions.
        /// </summary>
        public static Point3D2 CreateMinimalDimensions()
        {
            return new Point3D2(0.6f, 0.2f, 0.6f);
        }

        public static Point3D2 CreateSmallDimensions()
        {
            return new Point3D2(1f, 0.5f, 1f);
        }

        public static Point3D2 CreateDefaultDimensions()
        {
            return new Point3D2(1.5f, 0.8f, 1.5f);
        }

        public static Point3D2 CreateLargeDimensions()
        {
            return new Point3D2(2f, 1f, 1.6f);
        }


        public static Point3D2 CreateExtraLargeDimensions()
        {
            return new Point3D2(2.5f, 1.2f, 2f);
        }

        /// <summary>
        /// Every character that Path.GetInvalidFileNameChars reports for the current platform
        /// becomes '-'; for example "A/B" becomes "A-B". SName must not be null, because Replace is
        /// called on it.
        /// </summary>
        public string GetSafeFileName()
        {
            string name = this.SName;
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (var c in invalidChars)
            {
                name = name.Replace(c, '-');
            }
            return name;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file at the path, and the method returns the path
        /// unchanged.
        /// </summary>
        public string SaveToFile(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                WriteXml(fs);
            }
            return path;
        }

        /// <summary>
        /// Each call builds a new XmlSerializer for the profile type, which writes the public
        /// fields and read/write properties with the settings from TextUtilities. Disposing the
        /// XmlWriter at the end of the using block flushes its output to the stream.
        /// </summary>
        public void WriteXml(Stream stream)
        {
            XmlSerializer x = new XmlSerializer(typeof(SupportProfile));
            using (var writer = System.Xml.XmlWriter.Create(stream, TextUtilities.CreateWriterSettings()))
            {
                x.Serialize(writer, this);

            }
        }
    }
}
