/*
 * Holds the settings of one build platform as a serializable record. It stores the platform's own
 * id and the id of the machine it belongs to, a name, four dead-zone bounds on X and Y, and four
 * display flags. It also describes the platform's STL model by colour, file name and base64 text.
 * Every value sits in a private field behind a plain get/set property, with no validation or
 * derived values. Clone gives an independent copy, and GetId and GetName turn the id and name into
 * strings.
 */
using SkiaSharp;
using System;

namespace MiteZa.fsettings.public_objects
{
    /// <summary>Public class describing build platform object.</summary>
    [Serializable]
    public sealed class BuildPlatform : IProfile
    {
        #region Public properties

        /// <summary>BuildPlatform - Id of build platform.</summary>
        public Guid BpId
        {
            // bp_id is initialised with new Guid() rather than Guid.NewGuid(), so two newly built
            // platforms share the same id until this setter assigns one.
            get { return this.bp_id; }
            set { this.bp_id = value; }
        }

        /// <summary>BuildPlatform - Machine ID.</summary>
        public Guid BpMachineId
        {
            // Links the platform to its machine; like bp_id it starts as new Guid(), so it is
            // identical in every new instance until set.
            get { return this.bp_machine_id; }
            set { this.bp_machine_id = value; }
        }

        /// <summary>BuildPlatform - name.</summary>
        public string BpName
        {
            get { return this.bp_name; }
            set { this.bp_name = value; }
        }

        /// <summary>BuildPlatform - Deadzone Xmin.</summary>
        public float BpDeadzoneXmin
        {
            // The four dead-zone bounds start at 0 and are stored independently: no code here
            // compares a min with its max, so any pair of values is accepted as given.
            get { return this.bp_deadzone_xmin; }
            set { this.bp_deadzone_xmin = value; }
        }

        /// <summary>BuildPlatform - Deadzone Xmax.</summary>
        public float BpDeadzoneXmax
        {
            get { return this.bp_deadzone_xmax; }
            set { this.bp_deadzone_xmax = value; }
        }

        /// <summary>BuildPlatform - Deadzone Ymin.</summary>
        public float BpDeadzoneYmin
        {
            get { return this.bp_deadzone_ymin; }
            set { this.bp_deadzone_ymin = value; }
        }

        /// <summary>BuildPlatform - Deadzone Ymax.</summary>
        public float BpDeadzoneYmax
        {
            get { return this.bp_deadzone_ymax; }
            set { this.bp_deadzone_ymax = value; }
        }

        /// <summary>BuildPlatform - Platform STL color.</summary>
        public string BpPlatformStlColor
        {
            // The STL model is described by three strings (colour, file name and base64 text), all
            // starting null; this class never reads, decodes or checks them.
            get { return this.bp_platform_stl_color; }
            set { this.bp_platform_stl_color = value; }
        }

        /// <summary>BuildPlatform - Platform STL file name.</summary>
        public string BpPlatformStlFileName
        {
            get { return this.bp_platform_stl_filename; }
            set { this.bp_platform_stl_filename = value; }
        }

        /// <summary>BuildPlatform - Platform draw.</summary>
        public bool BpPlatformDraw
        {
            // bp_platform_draw is set to false explicitly and the other three flags default to
            // false, so a new platform starts with all four display options off.
            get { return this.bp_platform_draw; }
            set { this.bp_platform_draw = value; }
        }

        /// <summary>BuildPlatform - Platform auto center.</summary>
        public bool BpPlatformAutoCenter
        {
            get { return this.bp_platform_autocenter; }
            set { this.bp_platform_autocenter = value; }
        }

        /// <summary>BuildPlatform - Scale build box to dead zone.</summary>
        public bool BpScaleBuildBoxToDeadZone
        {
            get { return this.bp_scale_buildbox_to_deadzone; }
            set { this.bp_scale_buildbox_to_deadzone = value; }
        }

        /// <summary>BuildPlatform - Hide dead zone.</summary>
        public bool BpHideDeadZone
        {
            get { return this.bp_hide_dead_zone; }
            set { this.bp_hide_dead_zone = value; }
        }

        /// <summary>BuildPlatform - Platform STL as base64.</summary>
        public string BpPlatformStlBase64
        {
            get { return this.bp_platform_stl_base64; }
            set { this.bp_platform_stl_base64 = value; }
        }
        #endregion


        #region Public functions

        /// <summary>Creates new copy of this object.</summary>
        public BuildPlatform Clone()
        {
            // MemberwiseClone gives an independent copy here because every field is a Guid, float,
            // bool or immutable string; the copy keeps the same BpId and BpMachineId.
            return (BuildPlatform)this.MemberwiseClone();
        }

        public SKBitmap GetIcon(int size)
        {
            return null;
        }

        public string GetId()
        {
            // Guid.ToString() uses the default hyphenated 36-character format, so the returned
            // string changes only when BpId does.
            return this.BpId.ToString();
        }

        public string GetName()
        {
            // bp_name has no initialiser and may be null; the name goes through
            // CoreExtensions.ToStringOrEmpty instead of being returned directly.
            return CoreExtensions.ToStringOrEmpty(this.BpName);
        }
        #endregion


        #region Private variables

        /// <summary>BuildPlatform - bp_id.</summary>
        private Guid bp_id = new Guid();

        /// <summary>BuildPlatform - bp_machine_id.</summary>
        private Guid bp_machine_id = new Guid();

        /// <summary>BuildPlatform - bp_name.</summary>
        private string bp_name;

        /// <summary>BuildPlatform - bp_deadzone_xmin.</summary>
        private float bp_deadzone_xmin = 0;

        /// <summary>BuildPlatform - bp_deadzone_xmax.</summary>
        private float bp_deadzone_xmax = 0;

        /// <summary>BuildPlatform - bp_deadzone_ymin.</summary>
        private float bp_deadzone_ymin = 0;

        /// <summary>BuildPlatform - bp_deadzone_ymax.</summary>
        private float bp_deadzone_ymax = 0;

        /// <summary>BuildPlatform - bp_platform_stl_color.</summary>
        private string bp_platform_stl_color;

        /// <summary>BuildPlatform - bp_platform_stl_filename.</summary>
        private string bp_platform_stl_filename;

        /// <summary>BuildPlatform - bp_platform_draw.</summary>
        private bool bp_platform_draw = false;

        /// <summary>BuildPlatform - bp_platform_autocenter.</summary>
        private bool bp_platform_autocenter;

        /// <summary>BuildPlatform - bp_scale_buildbox_to_deadzone.</summary>
        private bool bp_scale_buildbox_to_deadzone;

        /// <summary>BuildPlatform - bp_hide_dead_zone.</summary>
        private bool bp_hide_dead_zone;

        /// <summary>BuildPlatform - bp_platform_stl_base64.</summary>
        private string bp_platform_stl_base64;
        #endregion
    }
}
