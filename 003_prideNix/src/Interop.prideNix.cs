/*
 * Declares managed views of a COM component's interfaces plus two event sink classes, so .NET code
 * can call the component through runtime callable wrappers. Each interface is a ComImport
 * declaration with no managed bodies; the runtime forwards every call to the COM object, either
 * through its vtable slot or through IDispatch using the DispId. The sink classes implement the
 * prideNix event interfaces and carry a public cookie field that starts at zero.
 */
namespace prideNix
{

    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so COM sees this object only
    /// through the interfaces it implements; FHidden hides the type from type library browsers.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class ITaxPTUEvents_SinkHelper : prideNix.ITaxPTUEvents
    {
        /// <summary>
        /// Public and writable, so code outside the class can store a value here; the constructor
        /// leaves it at 0.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Internal, so only code in this assembly can create sink instances.
        /// </summary>
        internal ITaxPTUEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }

    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ITaxKasaEvents_SinkHelper : prideNix.ITaxKasaEvents
    {
        /// <summary>
        /// Follows the same pattern as the other sink's cookie and also starts at 0.
        /// </summary>
        public int m_dwCookie;
        internal ITaxKasaEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    /// <summary>
    /// The GUID must equal the COM interface's IID exactly, or casting a wrapper to this interface
    /// fails with InvalidCastException.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F0CA5AC5-586F-4FB9-9122-5C8120720890")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport()]
    public interface ITTRanrecord_A
    {
        
        /// <summary>
        /// With ComImport, InternalCall means there is no managed body; the runtime routes the call
        /// to the COM object, and DispId 201 is used when the call goes through IDispatch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(201)]
        bool Zamknij();
    }
    
    /// <summary>
    /// Has the same member and DispId as ITTRanrecord_A but a different GUID, so these are separate
    /// COM interfaces; an object that supports one need not support the other.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("E5024414-35F2-4A45-978D-E492E6D621E6")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.ComImport()]
    public interface ITTRanrecord_B
    {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(201)]
        bool Zamknij();
    }
    
    [System.Runtime.InteropServices.GuidAttribute("D0A9C316-85AC-4913-AF7E-65E9E90C689A")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.ComImport()]
    public interface ITTRapKasZmiany
    {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(201)]
        bool Drukuj();
    }
    
    [System.Runtime.InteropServices.GuidAttribute("4B94CE18-BF43-4D3B-B3C2-570741EB10B7")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.ComImport()]
    public interface ITaxFSInfos
    {
       
        /// <summary>
        /// For a dual interface, declaration order fixes the vtable slots, so inserting or
        /// reordering members shifts every later slot and sends calls to the wrong method. DispIds
        /// 201 to 211 follow that same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(201)]
        bool Tryb_pracy_fiskalny();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(202)]
        bool Tryb_pracy_transakcja();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(203)]
        bool Ostatnia_transakcja();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(204)]
        int Zerowania_RAM();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(205)]
        int Liczba_paragonow();
        
        /// <summary>
        /// COM CURRENCY is a 64-bit integer scaled by 10,000, so the decimal has at most four
        /// fractional digits; a raw value of 123450000 arrives as 12345.0000.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(206)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Currency)]
        decimal Stan_kasy();
        
        /// <summary>
        /// The returned VARIANT is unwrapped to object, so the caller must check its runtime type;
        /// pIndex goes by value as a single byte, 0 to 255.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(207)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object WartosciStawekPTU([System.Runtime.InteropServices.In()] byte pIndex);
       
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(208)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object TotalizatoryStawekPTU([System.Runtime.InteropServices.In()] byte pIndex);
        
        /// <summary>
        /// Returns a byte, so any value outside 0 to 255 cannot come through this member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(209)]
        byte Data_rok();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(210)]
        byte Data_miesiac();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(211)]
        byte Data_dzien();
    }
}
