/*
 * Defines sealed helper classes that each implement one prideNix events interface, so an instance
 * can be handed out to receive those events. Seven of them hold only a public integer cookie,
 * which their constructor sets to 0 and which their own code never changes afterwards. The eighth,
 * for IaxIPDEvents, also holds one public delegate field per event, and all of these are null
 * after construction. Each of its interface methods passes its arguments to the matching delegate
 * if one is assigned. The constructors are internal, so only code in this assembly can create a
 * helper.
 */
namespace prideNix
{
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so COM callers reach
    /// this object only through the events interface it implements. FHidden marks the type as
    /// hidden in type-library browsers.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ITaxLCDEvents_SinkHelper : prideNix.ITaxLCDEvents
    {
        /// <summary>
        /// Public field that starts at 0; no member of this class reads or writes it after
        /// construction, so any other value is set by outside code.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so code outside this assembly cannot create the helper directly.
        /// </summary>
        internal ITaxLCDEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class ITTRanrecord_BEvents_SinkHelper : prideNix.ITTRanrecord_BEvents
    {
        public int m_dwCookie;

        internal ITTRanrecord_BEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ITaxFSInfosEvents_SinkHelper : prideNix.ITaxFSInfosEvents
    {
        public int m_dwCookie;

        internal ITaxFSInfosEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class ITaxTransEvents_SinkHelper : prideNix.ITaxTransEvents
    {
        public int m_dwCookie;

        internal ITaxTransEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ITTRanrecord_AEvents_SinkHelper : prideNix.ITTRanrecord_AEvents
    {
        public int m_dwCookie;

        internal ITTRanrecord_AEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ITTRapKasZmianyEvents_SinkHelper : prideNix.ITTRapKasZmianyEvents
    {
        public int m_dwCookie;

        internal ITTRapKasZmianyEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class ITaxKasjerEvents_SinkHelper : prideNix.ITaxKasjerEvents
    {
        public int m_dwCookie;

        internal ITaxKasjerEvents_SinkHelper()
        {
            m_dwCookie = 0;
            return;
        }

    }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IaxIPDEvents_SinkHelper : prideNix.IaxIPDEvents
    {
        // Fields
        public prideNix.IaxIPDEvents_OnActivateEventHandler m_OnActivateDelegate;
        public prideNix.IaxIPDEvents_OnClickEventHandler m_OnClickDelegate;
        public prideNix.IaxIPDEvents_OnCreateEventHandler m_OnCreateDelegate;
        public prideNix.IaxIPDEvents_OnDblClickEventHandler m_OnDblClickDelegate;
        public prideNix.IaxIPDEvents_OnDestroyEventHandler m_OnDestroyDelegate;
        public prideNix.IaxIPDEvents_OnDeactivateEventHandler m_OnDeactivateDelegate;
        public prideNix.IaxIPDEvents_OnKeyPressEventHandler m_OnKeyPressDelegate;
        public prideNix.IaxIPDEvents_OnPaintEventHandler m_OnPaintDelegate;
        public prideNix.IaxIPDEvents_OnCheckMemAmountEventHandler m_OnCheckMemAmountDelegate;
        public prideNix.IaxIPDEvents_OnRaiseErrorEventHandler m_OnRaiseErrorDelegate;
        /// <summary>
        /// Cookie as in the other helpers: the constructor sets it to 0 and no method here reads
        /// it.
        /// </summary>
        public int m_dwCookie;

        // Methods
        public void OnActivate()
        {
            // A null delegate means no handler is attached, so the call returns without doing
            // anything and raises no error.
            if (m_OnActivateDelegate != null)
            {
                // Any exception the handler throws goes back to whoever called OnActivate, since
                // nothing here catches it.
                m_OnActivateDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnClick()
        {
            if (m_OnClickDelegate != null)
            {
                m_OnClickDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnCreate()
        {
            if (m_OnCreateDelegate != null)
            {
                m_OnCreateDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnDblClick()
        {
            if (m_OnDblClickDelegate != null)
            {
                m_OnDblClickDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnDestroy()
        {
            if (m_OnDestroyDelegate != null)
            {
                m_OnDestroyDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnDeactivate()
        {
            if (m_OnDeactivateDelegate != null)
            {
                m_OnDeactivateDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnKeyPress(ref short a)
        {
            if (m_OnKeyPressDelegate != null)
            {
                // a is passed by ref to the handler, so a value the handler writes is what the
                // caller gets back. Without a handler, a stays as the caller passed it.
                m_OnKeyPressDelegate(ref a);
            }
            else
            {
                return;
            }
            return;
        }

        public void OnPaint()
        {
            if (m_OnPaintDelegate != null)
            {
                m_OnPaintDelegate();
            }
            else
            {
                return;
            }
            return;
        }

        public void OnCheckMemAmount(object a)
        {
            if (m_OnCheckMemAmountDelegate != null)
            {
                // The object argument is passed through as is, with no type check, so the handler
                // gets exactly what the caller supplied.
                m_OnCheckMemAmountDelegate(a);
            }
            else
            {
                return;
            }
            return;
        }

        public void OnRaiseError(ref bool a, prideNix.TaxPrinterStatus b)
        {
            if (m_OnRaiseErrorDelegate != null)
            {
                // a is by ref, so a handler can set it and the caller sees the new value. b is
                // passed by value, so reassigning b inside the handler does not reach the caller.
                m_OnRaiseErrorDelegate(ref a, b);
            }
            else
            {
                return;
            }
            return;
        }

        internal IaxIPDEvents_SinkHelper()
        {
            // Every field is set to its default here, so a new helper forwards no events until
            // someone assigns its delegate fields.
            m_dwCookie = 0;
            m_OnActivateDelegate = null;
            m_OnClickDelegate = null;
            m_OnCreateDelegate = null;
            m_OnDblClickDelegate = null;
            m_OnDestroyDelegate = null;
            m_OnDeactivateDelegate = null;
            m_OnKeyPressDelegate = null;
            m_OnPaintDelegate = null;
            m_OnCheckMemAmountDelegate = null;
            m_OnRaiseErrorDelegate = null;
            return;
        }

    }
}
