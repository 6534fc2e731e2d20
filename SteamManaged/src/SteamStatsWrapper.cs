/*
 * Holds a native stats object by pointer, forwards Init and Update to the static
 * SteamStatsWrapperImpl calls, and frees the object through the dispose pattern.
 */
using System;
using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

namespace SteamManaged
{
    public class SteamStatsWrapper
    : IDisposable
    {
        #region Fields
        /// <summary>
        /// Native instance used by every call; null after release.
        /// </summary>
        unsafe private SteamStatsWrapperImpl* _impl;
        #endregion
        unsafe private void ReleaseImpl()
        {
            if (_impl != null)
            {
                SteamStatsWrapperImpl.DeleteInstance(_impl, 1u);
                // Resetting to null makes a second release a no-op.
                _impl = null;
            }
        }
        #region Methods
        /// <summary>
        /// The result is marshaled as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Init()
        {
            return SteamStatsWrapperImpl.Init(_impl);
        }

        unsafe public void Update()
        {
            SteamStatsWrapperImpl.Update(_impl);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The native instance is freed only when disposing is true.
            if (disposing)
            {
                ReleaseImpl();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is already done, so the runtime skips finalization.
            GC.SuppressFinalize(this);
        }

        #endregion
    } // class SteamStatsWrapper
} // namespace SteamManaged
