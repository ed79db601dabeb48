#pragma warning disable 1591

namespace prideNix {
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    internal sealed partial class ITaxLCDEvents_EventProvider : ITaxLCDEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Set once by the constructor and used by Init to find the connection point, so it must
        /// not be null when Init runs.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Untyped list of the sink helper objects attached to this provider; it is null until Init
        /// creates it empty.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Connection point for this provider's event interface, filled in by Init and null before
        /// then.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Init must run before either field it sets is read, because the constructor sets neither
        /// of them.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // These 16 bytes identify the event interface whose connection point is wanted; Guid's
            // byte-array constructor rejects any other length.
            System.Guid tmp = new System.Guid(new byte[] { 0xd3, 0x54, 0x3e, 0x44, 0xc5, 0x59, 0x2e, 0x41, 0x82, 0xee, 0x24, 0x53, 0xfa, 0x78, 0xc, 0x48 });
            // This throws NullReferenceException if the container is null. A failing HRESULT from
            // the COM object, for example when it has no connection point for this identifier, is
            // raised as an exception before either field is assigned.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            // A new list replaces the old one on each call, so calling Init again discards any
            // helpers already listed.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// The cast throws InvalidCastException when the object lacks IConnectionPointContainer. A
        /// null argument passes the cast and fails only later, in Init.
        /// </summary>
        public ITaxLCDEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            // Object.Finalize is protected, so it is reached through reflection. Invoking the
            // virtual method dispatches to this class's finalizer if it declares one, and
            // otherwise to Object's empty one.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Without this call the collector would run the finalizer a second time when it
            // collects the object.
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITTRanrecord_BEvents_EventProvider : ITTRanrecord_BEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same sequence as the first provider: look up the connection point by identifier, then
        /// start an empty helper list.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifier of this provider's own event interface, also exactly 16 bytes.
            System.Guid tmp = new System.Guid(new byte[] { 0xf3, 0x8a, 0x62, 9, 0xe3, 0x9f, 5, 0x45, 0xbc, 90, 0xa2, 0x9d, 0xb9, 0x6f, 0x7c, 0xe3 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Keeps only the container, so Init must still run before the connection point or list is
        /// used.
        /// </summary>
        public ITTRanrecord_BEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            // The finalizer runs here, and the next line stops it from running again.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITaxFSInfosEvents_EventProvider : ITaxFSInfosEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init sets both fields; if FindConnectionPoint throws, the helper list remains null as
        /// well.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifier of the event interface for this provider's connection point.
            System.Guid tmp = new System.Guid(new byte[] { 0xd0, 0xcf, 0x6b, 0x42, 0xd1, 0xae, 0xb3, 0x4e, 140, 0x72, 0xe9, 0x79, 160, 0x43, 0xeb, 0x18 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// A non-container argument fails here; a null one fails in Init.
        /// </summary>
        public ITaxFSInfosEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            // Finalization is forced now and then suppressed, as in the other providers.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITaxTransEvents_EventProvider : ITaxTransEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init looks up this provider's connection point and resets the helper list to empty.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Sixteen-byte identifier passed to FindConnectionPoint.
            System.Guid tmp = new System.Guid(new byte[] { 0x6f, 70, 0xcc, 0xeb, 0x1c, 0xd0, 30, 0x42, 0x86, 0x72, 0x25, 0xcf, 240, 0x52, 0x68, 200 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Stores the cast container; nothing else is set until Init.
        /// </summary>
        public ITaxTransEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITTRanrecord_AEvents_EventProvider : ITTRanrecord_AEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init must follow construction; it fills the connection point and an empty helper list.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifier of this provider's event interface.
            System.Guid tmp = new System.Guid(new byte[] { 0x27, 0x18, 0x4c, 0x9b, 0xcd, 130, 14, 0x44, 0x9a, 0xa4, 0xe1, 0x52, 0x9b, 0x3f, 110, 0xf2 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public ITTRanrecord_AEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Runs the finalizer immediately and then suppresses the later run.
        /// </summary>
        public void Dispose() {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITTRapKasZmianyEvents_EventProvider : ITTRapKasZmianyEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Same lookup as above, keyed by this provider's identifier.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Must stay exactly 16 bytes for the Guid constructor.
            System.Guid tmp = new System.Guid(new byte[] { 150, 0x79, 0xd7, 0xa7, 0xa1, 0x4f, 0x77, 0x4f, 0x87, 0xe5, 0x27, 0x86, 0x18, 0x44, 0x49, 0x52 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Throws on an object without IConnectionPointContainer.
        /// </summary>
        public ITTRapKasZmianyEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        public void Dispose() {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITaxKasjerEvents_EventProvider : ITaxKasjerEvents_Event, System.IDisposable {

        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Init must run before events are wired; it sets the connection point and a fresh helper
        /// list.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifier used to select this provider's connection point.
            System.Guid tmp = new System.Guid(new byte[] { 0x42, 0x62, 0x38, 0x16, 0xf7, 0x38, 0xde, 0x43, 0xb2, 0x31, 0xe1, 0x91, 0xab, 0x12, 0x16, 0xba });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Stores the container only.
        /// </summary>
        public ITaxKasjerEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// The finalizer runs once here and is then suppressed.
        /// </summary>
        public void Dispose() {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
