/*
 * Exposes a COM ActiveX control to managed code as a class whose methods have no managed bodies.
 * The runtime creates the registered COM object named by the GUID and forwards each call to it
 * through the implemented interfaces. Callers reach the control's font, switch its port, send a
 * break command and obtain four sub-objects returned as interfaces. Events arrive through the
 * declared source interface.
 */
namespace prideNix
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this GUID makes new axIPDClass() create the registered COM class. The flags
    /// mark it as creatable and as a control. The source interface list is null-separated and ends
    /// in a double null.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("4681699B-4387-4CB5-8CB3-7863D9B7DB01")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate | System.Runtime.InteropServices.TypeLibTypeFlags.FControl)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("prideNix.IaxIPDEvents\0\0")]
    public class axIPDClass : prideNix.IaxIPD, prideNix.axIPD, prideNix.IaxIPDEvents_Event
    {

        /// <summary>
        /// DispId -512 is the standard stock Font property id, shared by this getter and both
        /// setters below; the result is marshaled as an IFontDisp interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-512)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [return: System.Runtime.InteropServices.ComAliasName("stdole.IFontDisp")]
        public virtual extern stdole.IFontDisp get_Font();

        /// <summary>
        /// let_Font is the by-value property put, while set_Font below is the by-reference put;
        /// both reach the same dispatch id.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-512)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void let_Font([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.IFontDisp")] stdole.IFontDisp Value);

        /// <summary>
        /// The font is taken by ref to match a by-reference property put in the type library, and
        /// [In] marks the value as passed in only.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-512)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void set_Font([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.IFontDisp")] ref stdole.IFontDisp Value);

        /// <summary>
        /// OpenPort passes its flag to the control and returns the control's boolean result; the
        /// COM object decides what true or false means.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(217)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern  bool OpenPort([System.Runtime.InteropServices.InAttribute()] bool pOpen);

        /// <summary>
        /// Returns the control's TaxTrans object as an interface pointer; the inv_ getters below
        /// follow the same pattern, each with its own dispatch id.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(218)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern prideNix.TaxTrans inv_Transakcja();

        /// <summary>
        /// MainBreak takes no arguments and returns nothing, so any failure HRESULT from the
        /// control surfaces only as a COMException thrown by the interop layer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(228)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern  void MainBreak();

        [System.Runtime.InteropServices.DispIdAttribute(229)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern prideNix.TaxLCD inv_LCD();

        [System.Runtime.InteropServices.DispIdAttribute(230)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern prideNix.TaxKasjer inv_Kasjer();

        [System.Runtime.InteropServices.DispIdAttribute(231)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern prideNix.TaxKasa inv_Kasa();
    }
}
