/*
 * Declares a COM dispatch interface for driving a native view object from managed code. There are
 * no managed bodies: the runtime turns each call into an IDispatch Invoke on the COM object,
 * selected by the member's DispId.
 */
namespace DMVIEW2Lib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// InterfaceType 2 makes this interface IDispatch-only, so calls are late-bound by DispId
    /// rather than by vtable slot. The Guid must match the server's registered interface, or the
    /// cast fails. TypeLibType 0x1010 combines the hidden and dispatchable flags.
    /// </summary>
    [ComImport, Guid("AEB84C81-95DC-11D0-B7FC-B61140119C4A"), TypeLibType((short) 0x1010), InterfaceType((short) 2)]
    public interface _DDMView2
    {
        /// <summary>
        /// The DispId, not the method name or declaration order, selects the invoked member.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void LoadData(int ConnectionStatus);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Init(int pDMSnapin, int pTaskData, int pSnapin);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AddRow(int lCookie);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void ChangeRow(int lCookie);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void DeleteRow(int lCookie);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        void SetViewType(short nViewNum);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        void RefreshDiskView();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        void GetListViewsWidths();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(10)]
        void UIStateChange(int dwState);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(11)]
        void ResetLoadState(int LoadDataState);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(12)]
        void SysColorChange();
        /// <summary>
        /// A new member needs a DispId that the server exposes.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(13)]
        void ReloadData();
    }
}
