namespace prideNix
{
    /// <remarks>Outgoing (event) interfaces of the control and its objects.</remarks>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxPTUEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxKasaEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxLCDEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITTRanrecord_AEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITTRanrecord_BEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITTRapKasZmianyEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxFSInfosEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxTransEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface ITaxKasjerEvents { }

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public interface IaxIPDEvents
    {
        void OnActivate();
        void OnClick();
        void OnCreate();
        void OnDblClick();
        void OnDestroy();
        void OnDeactivate();
        void OnKeyPress(ref short a);
        void OnPaint();
        void OnCheckMemAmount(object a);
        void OnRaiseError(ref bool a, TaxPrinterStatus b);
    }

    public interface ITaxPTUEvents_Event { }
    public interface ITaxKasaEvents_Event { }
    public interface ITaxLCDEvents_Event { }
    public interface ITTRanrecord_AEvents_Event { }
    public interface ITTRanrecord_BEvents_Event { }
    public interface ITTRapKasZmianyEvents_Event { }
    public interface ITaxFSInfosEvents_Event { }
    public interface ITaxTransEvents_Event { }
    public interface ITaxKasjerEvents_Event { }
    public interface IaxIPDEvents_Event { }

    public delegate void IaxIPDEvents_OnActivateEventHandler();
    public delegate void IaxIPDEvents_OnClickEventHandler();
    public delegate void IaxIPDEvents_OnCreateEventHandler();
    public delegate void IaxIPDEvents_OnDblClickEventHandler();
    public delegate void IaxIPDEvents_OnDestroyEventHandler();
    public delegate void IaxIPDEvents_OnDeactivateEventHandler();
    public delegate void IaxIPDEvents_OnKeyPressEventHandler(ref short a);
    public delegate void IaxIPDEvents_OnPaintEventHandler();
    public delegate void IaxIPDEvents_OnCheckMemAmountEventHandler(object a);
    public delegate void IaxIPDEvents_OnRaiseErrorEventHandler(ref bool a, TaxPrinterStatus b);

    /// <remarks>Interfaces of the control (coclass axIPD) and of the objects it hands out.</remarks>
    public interface IaxIPD { }
    public interface axIPD : IaxIPD { }
    public interface TaxTrans { }
    public interface TaxLCD { }
    public interface TaxKasjer { }
    public interface TaxKasa { }

    public enum TaxPrinterStatus
    {
    }
}
