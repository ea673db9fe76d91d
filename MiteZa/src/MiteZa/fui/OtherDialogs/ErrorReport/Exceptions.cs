/*
 * Holds one error report as a serializable record. It carries identifiers, the creation time,
 * program and build numbers, the operating system, and the exception's type, message and stack
 * trace. It also stores GPU and OpenGL details, a status code, and the user's contact address and
 * remarks. Every value sits in a private field behind a plain property with no checks. The
 * constructor stamps each new report with a fresh unique id and the current UTC time, and sets Id,
 * Status and Program to 0.
 */
using System;

namespace MiteZa.fui.OtherDialogs.ErrorReport
{
    /// <summary>Public class describing error report object.</summary>
    [Serializable]
    public sealed class Exceptions
    {
        #region Public properties

        /// <summary>
        /// Id starts at 0 from both the field and the constructor; it is separate from UniqueId,
        /// and nothing here assigns it another value.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// The field starts as Guid.Empty, but the constructor replaces it with Guid.NewGuid(), so
        /// each report built through the constructor has its own UniqueId.
        /// </summary>
        public Guid UniqueId
        {
            get { return this.unique_id; }
            set { this.unique_id = value; }
        }

        /// <summary>
        /// Set from DateTime.UtcNow when the report object is created, not when it is filled in or
        /// sent. Its Kind is therefore Utc, and it needs conversion before being compared with
        /// local times.
        /// </summary>
        public DateTime Inserted
        {
            get { return this.inserted; }
            set { this.inserted = value; }
        }

        public int Program
        {
            get { return this.program; }
            set { this.program = value; }
        }

        public int Whitelabel
        {
            get { return this.whitelabel; }
            set { this.whitelabel = value; }
        }

        public string Os
        {
            get { return this.os; }
            set { this.os = value; }
        }

        /// <summary>
        /// SoftwareVersion, Program and Whitelabel are plain ints starting at 0; this class gives
        /// them no range or meaning.
        /// </summary>
        public int SoftwareVersion
        {
            get { return this.software_version; }
            set { this.software_version = value; }
        }

        /// <summary>
        /// The exception and GPU strings have no initialisers, so each is null until its setter is
        /// called.
        /// </summary>
        public string ExceptionType
        {
            get { return this.exception_type; }
            set { this.exception_type = value; }
        }

        public string ExceptionMessage
        {
            get { return this.exception_message; }
            set { this.exception_message = value; }
        }

        public string ExceptionStackTrace
        {
            get { return this.exception_stack_trace; }
            set { this.exception_stack_trace = value; }
        }

        public string GpuVendor
        {
            get { return this.gpu_vendor; }
            set { this.gpu_vendor = value; }
        }

        public string GpuOpenGLVersion
        {
            get { return this.gpu_opengl_version; }
            set { this.gpu_opengl_version = value; }
        }

        public string GpuOpenGLRenderder
        {
            get { return this.gpu_opengl_renderer; }
            set { this.gpu_opengl_renderer = value; }
        }

        public string GpuShadingVersion
        {
            get { return this.gpu_shading_version; }
            set { this.gpu_shading_version = value; }
        }

        /// <summary>
        /// status has no initialiser; the constructor sets it to 0 explicitly, which matches the
        /// int default.
        /// </summary>
        public int Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public string UserEmail
        {
            get { return this.user_email; }
            set { this.user_email = value; }
        }

        public string UserRemarks
        {
            get { return this.user_remarks; }
            set { this.user_remarks = value; }
        }

        #endregion

        #region "Public functions"

        /// <summary>Sets default values</summary>
        public Exceptions()
        {
            // These assignments go through the properties and do not depend on each other, so
            // their order has no effect. Id, Status and Program only restate 0, while UniqueId and
            // Inserted are what make each report distinct.
            this.Id = 0;
            this.Status = 0;
            this.Inserted = DateTime.UtcNow;
            this.Program = 0;
            this.UniqueId = Guid.NewGuid();
        }

        #endregion

        #region "Private variables"

        /// <summary>Exceptions - id.</summary>
        private int id = 0;

        /// <summary>Exceptions - unique_id.</summary>
        private Guid unique_id = Guid.Empty;

        /// <summary>Exceptions - inserted.</summary>
        private DateTime inserted;

        /// <summary>Exceptions - program.</summary>
        private int program = 0;

        /// <summary>Exceptions - whitelabel.</summary>
        private int whitelabel = 0;

        /// <summary>Exceptions - os.</summary>
        private string os;

        /// <summary>Exceptions - software_version.</summary>
        private int software_version = 0;

        /// <summary>Exceptions - exception_type.</summary>
        private string exception_type;

        /// <summary>Exceptions - exception_message.</summary>
        private string exception_message;

        /// <summary>Exceptions - exception_stack_trace.</summary>
        private string exception_stack_trace;

        /// <summary>Exceptions - gpu_vendor.</summary>
        private string gpu_vendor;

        /// <summary>Exceptions - gpu_opengl_version.</summary>
        private string gpu_opengl_version;

        /// <summary>Exceptions - gpu_opengl_renderer.</summary>
        private string gpu_opengl_renderer;

        /// <summary>Exceptions - gpu_shading_version.</summary>
        private string gpu_shading_version;

        /// <summary>Exceptions - status.</summary>
        private int status;

        /// <summary>Exceptions - user_email.</summary>
        private string user_email;

        /// <summary>Exceptions - user_remarks.</summary>
        private string user_remarks;
        #endregion
    }
}
