/*
 * Connects COM connection-point events to .NET delegates through three provider classes. Each
 * provider treats the object given to its constructor as an IConnectionPointContainer. On the
 * first subscription, Init looks up one connection point by a fixed interface ID and creates an
 * empty list of sink helpers. Each add_ method advises a new sink helper that carries one delegate
 * and keeps the returned cookie. The matching remove_ method unadvises the first helper holding an
 * equal delegate, and once the list empties it releases the connection point and clears the state.
 * All add_ and remove_ calls lock the provider instance, so Init, list changes and release never
 * interleave.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Microsoft.Win32;

namespace prideNix
{
    internal sealed partial class IaxIPDEvents_EventProvider : IaxIPDEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never cleared here; Init asks it for the connection
        /// point each time the provider reconnects after the last handler was removed.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helpers currently advised, one per added handler. It is null before the first add
        /// and again after the last remove, which the remove_ methods check before searching.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected. The add_ methods test this to decide whether Init must run
        /// first, and the remove_ methods set it back to null after releasing it.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Only the add_ methods call this, and only while m_ConnectionPoint is null. If
        /// FindConnectionPoint fails with an exception, neither field is assigned, so the state
        /// stays disconnected and the exception reaches the add_ caller.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pConnectionPoint = null;
            // Builds the event interface ID from a 16-byte array with the Guid(byte[])
            // constructor; the container is asked for the connection point of exactly this
            // interface.
            Guid tmp_iid = new Guid(new byte[] { 0xf2, 0xfd, 0xe0, 0x30, 0xc5, 0xb5, 0x8a, 0x4f, 0xad, 0x83, 0xf1, 0xd0, 0x40, 0x84, 0x67, 0x83 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp_iid, out pConnectionPoint);
            this.m_ConnectionPoint = (IConnectionPoint)pConnectionPoint;
            // A fresh list replaces the one cleared on the last remove, so helpers from an earlier
            // connection are never mixed with the new connection point.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes h by giving it its own sink helper and its own Advise cookie. Adding the same
        /// delegate twice advises two helpers, and two remove calls are then needed to drop both.
        /// </summary>
        public void add_OnActivate(IaxIPDEvents_OnActivateEventHandler h)
        {
            // Locking on this instance serializes every add_ and remove_ method of the provider,
            // including the lazy Init and the final release.
            Monitor.Enter(this);
            try
            {
                // Reconnects lazily: true on the first subscription and again after a remove_ call
                // emptied the list and released the connection point.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                // Advise registers the helper with the COM source. If it throws, the helper is
                // never added to the list, so the list still matches what was advised.
                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                // The cookie is the only handle the later Unadvise call can use, so it is stored
                // on the helper that the remove_ methods search.
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnActivateDelegate = h;
                // The list entry lets remove_OnActivate find this helper by delegate and, through
                // the list count, tells when the connection point can be released.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes the first helper whose OnActivate delegate equals h, comparing target and
        /// method. Nothing happens when the provider is disconnected or no helper matches.
        /// </summary>
        public void remove_OnActivate(IaxIPDEvents_OnActivateEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                // A null list means nothing was ever advised or the last handler was already
                // removed, so there is nothing to undo.
                if (this.m_aEventSinkHelpers != null)
                {
                    // The count is read before any removal, so after RemoveAt a value of 1 means
                    // the list has just become empty.
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            // Helpers created for other events leave this field null, so the null
                            // test skips them and only an OnActivate helper can match.
                            if (sinkHelper.m_OnActivateDelegate != null && sinkHelper.m_OnActivateDelegate.Equals(h))
                            {
                                // The entry is dropped from the list before Unadvise. If Unadvise
                                // throws, the helper is already gone from the list while the lock
                                // is still released by the finally block.
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Example: with one OnActivate and one OnClick handler, count is
                                // 2, so removing OnActivate keeps the connection point open for
                                // OnClick. Only the last helper of any kind triggers the release.
                                if (count <= 1)
                                {
                                    // Drops this wrapper's reference to the COM connection point,
                                    // and clearing both fields afterwards makes the next add_ call
                                    // run Init again.
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stops after the first match, so one call removes only one of
                                // several identical subscriptions.
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same advise sequence as add_OnActivate, but the delegate goes into the helper's OnClick
        /// field.
        /// </summary>
        public void add_OnClick(IaxIPDEvents_OnClickEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                // The cookie is stored only after Advise returns successfully; on failure nothing
                // is added to the list.
                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnClickDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Mirrors remove_OnActivate for OnClick handlers, removing at most one matching helper per
        /// call.
        /// </summary>
        public void remove_OnClick(IaxIPDEvents_OnClickEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            // Delegate equality compares target and method, so a handler built
                            // anew from the same method and target still matches.
                            if (sinkHelper.m_OnClickDelegate != null && sinkHelper.m_OnClickDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // The count was read before RemoveAt, so this releases only when
                                // this helper was the last of any event type.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a separate sink helper for h with its delegate stored in the OnCreate field,
        /// connecting first if needed.
        /// </summary>
        public void add_OnCreate(IaxIPDEvents_OnCreateEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnCreateDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes the first helper whose OnCreate delegate equals h, unadvising it with its own
        /// cookie.
        /// </summary>
        public void remove_OnCreate(IaxIPDEvents_OnCreateEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnCreateDelegate != null && sinkHelper.m_OnCreateDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Releasing and nulling here returns the provider to its initial
                                // disconnected state.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnDblClick handler through its own sink helper and cookie.
        /// </summary>
        public void add_OnDblClick(IaxIPDEvents_OnDblClickEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnDblClickDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one OnDblClick handler; a second identical subscription stays advised until
        /// another call removes it.
        /// </summary>
        public void remove_OnDblClick(IaxIPDEvents_OnDblClickEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnDblClickDelegate != null && sinkHelper.m_OnDblClickDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Example: one helper in the list gives count 1, so the connection
                                // point is released; with three helpers, count 3 keeps it.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds an OnDestroy handler with the same lazy connect, advise and record sequence as the
        /// other add_ methods.
        /// </summary>
        public void add_OnDestroy(IaxIPDEvents_OnDestroyEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnDestroyDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Finds and unadvises the first helper holding an equal OnDestroy delegate, under the
        /// provider lock.
        /// </summary>
        public void remove_OnDestroy(IaxIPDEvents_OnDestroyEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            // The null check matters because helpers made for other events share
                            // the list and leave this field unset.
                            if (sinkHelper.m_OnDestroyDelegate != null && sinkHelper.m_OnDestroyDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnDeactivate handler; every call creates and advises a new helper, even
        /// for a delegate already added.
        /// </summary>
        public void add_OnDeactivate(IaxIPDEvents_OnDeactivateEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnDeactivateDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one OnDeactivate subscription and releases the connection point when it was the
        /// last helper.
        /// </summary>
        public void remove_OnDeactivate(IaxIPDEvents_OnDeactivateEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnDeactivateDelegate != null && sinkHelper.m_OnDeactivateDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds an OnKeyPress handler through a newly advised sink helper whose cookie is kept for
        /// removal.
        /// </summary>
        public void add_OnKeyPress(IaxIPDEvents_OnKeyPressEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnKeyPressDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unadvises the first matching OnKeyPress helper; a delegate that was never added leaves
        /// everything unchanged.
        /// </summary>
        public void remove_OnKeyPress(IaxIPDEvents_OnKeyPressEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnKeyPressDelegate != null && sinkHelper.m_OnKeyPressDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnPaint handler, running Init first when the provider is disconnected.
        /// </summary>
        public void add_OnPaint(IaxIPDEvents_OnPaintEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnPaintDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one OnPaint subscription, following the same remove, unadvise, then release
        /// order as the other remove_ methods.
        /// </summary>
        public void remove_OnPaint(IaxIPDEvents_OnPaintEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnPaintDelegate != null && sinkHelper.m_OnPaintDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds an OnCheckMemAmount handler by advising a dedicated sink helper and recording its
        /// cookie.
        /// </summary>
        public void add_OnCheckMemAmount(IaxIPDEvents_OnCheckMemAmountEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnCheckMemAmountDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes the first helper whose OnCheckMemAmount delegate equals h.
        /// </summary>
        public void remove_OnCheckMemAmount(IaxIPDEvents_OnCheckMemAmountEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnCheckMemAmountDelegate != null && sinkHelper.m_OnCheckMemAmountDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    // Release happens only after Unadvise for the last helper, so
                                    // the connection point is still valid for that call.
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Adds an OnRaiseError handler with the shared lazy-connect and advise steps.
        /// </summary>
        public void add_OnRaiseError(IaxIPDEvents_OnRaiseErrorEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }

                var sinkHelper = new IaxIPDEvents_SinkHelper();
                int dwCookie = 0;

                this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_OnRaiseErrorDelegate = h;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes one OnRaiseError subscription under the provider lock, clearing the connection
        /// when none remain.
        /// </summary>
        public void remove_OnRaiseError(IaxIPDEvents_OnRaiseErrorEventHandler h)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int i = 0;
                    if (0 < count)
                    {
                        do
                        {
                            var sinkHelper = (IaxIPDEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnRaiseErrorDelegate != null && sinkHelper.m_OnRaiseErrorDelegate.Equals(h))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            ++i;
                        } while (i < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the container; no connection point is looked up until the first handler is
        /// added. The cast throws if the object does not implement IConnectionPointContainer.
        /// </summary>
        public IaxIPDEvents_EventProvider(object RCWObject)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        /// <summary>
        /// Runs this instance's finalization logic now, then keeps the garbage collector from
        /// running it a second time.
        /// </summary>
        public void Dispose()
        {
            // C# does not allow calling Finalize directly, so it is reached through reflection on
            // object. Invoke dispatches virtually, so any override on this instance is the one
            // that runs.
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            // Called after the explicit Finalize so the collector does not finalize the already
            // disposed instance again.
            GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITaxKasaEvents_EventProvider : ITaxKasaEvents_Event, IDisposable
    {
        /// <summary>
        /// Source object cast in the constructor; Init asks it for this provider's connection
        /// point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// List of advised sink helpers, null until Init creates it.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null while disconnected; Init assigns it from the container.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the connection point for this provider's own event interface ID and starts an
        /// empty helper list, following the same steps as the first provider's Init.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pConnectionPoint = null;
            // This interface ID differs from the other providers' IDs, so each provider attaches
            // to its own connection point on the same kind of container.
            Guid tmp_iid = new Guid(new byte[] { 0x34, 0x74, 0xd2, 0x77, 0x8e, 0xb6, 0x8c, 0x42, 0x82, 0x57, 0xfc, 0xa7, 0x11, 0x4d, 0x9c, 0xef });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp_iid, out pConnectionPoint);
            this.m_ConnectionPoint = (IConnectionPoint)pConnectionPoint;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Stores the source as a connection point container without connecting; the cast fails for
        /// objects that do not implement that interface.
        /// </summary>
        public ITaxKasaEvents_EventProvider(object RCWObject)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        /// <summary>
        /// Same disposal as the first provider: reflection runs Finalize, then finalization is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class ITaxPTUEvents_EventProvider : ITaxPTUEvents_Event, IDisposable
    {
        /// <summary>
        /// Container used by Init to look up this provider's connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helper list created by Init.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point found by Init; null until then.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Prepares the connection point for this provider's interface ID and resets the helper
        /// list, as the other two Init methods do.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pConnectionPoint = null;
            Guid tmp_iid = new Guid(new byte[] { 0xa3, 0xe4, 0xc3, 0xad, 0xa4, 0x52, 0xc2, 0x4b, 0xab, 0x11, 0x4e, 0x40, 0x8e, 0x43, 0xf2, 0x70 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp_iid, out pConnectionPoint);
            this.m_ConnectionPoint = (IConnectionPoint)pConnectionPoint;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Keeps the container for a later Init and does no COM work yet.
        /// </summary>
        public ITaxPTUEvents_EventProvider(object RCWObject)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        /// <summary>
        /// Runs finalization through reflection and then suppresses it, matching the other
        /// providers' Dispose.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }
}
