using System;
using System.Runtime.InteropServices;

namespace PelvoTec
{
    /// <summary>
    /// Scope inputs; the values are those of Imports.Channel (AUX is the trigger input).
    /// </summary>
    public enum picoScopeChannel
    {
        ChannelA = 0,
        ChannelB = 1,
        ChannelC = 2,
        ChannelD = 3,
        AUX = 5,
        A = ChannelA,
        B = ChannelB,
        C = ChannelC,
        D = ChannelD
    }

    /// <summary>
    /// Unit information items 0 to 10 read with Imports.GetUnitInfo.
    /// </summary>
    public enum PicoScopeInfo
    {
        DriverVersion = 0,
        UsbVersion = 1,
        HardwareVersion = 2,
        VariantInfo = 3,
        BatchAndSerial = 4,
        CalibrationDate = 5,
        KernelVersion = 6,
        DigitalHardwareVersion = 7,
        AnalogueHardwareVersion = 8,
        FirmwareVersion1 = 9,
        FirmwareVersion2 = 10
    }

    public struct ChannelSettings
    {
        public Imports.PS6000Coupling DCcoupled;
        public Imports.Range range;
        public bool enabled;
    }

    /// <summary>
    /// Keeps an array pinned in memory while the driver writes into it.
    /// </summary>
    public class PinnedArray<T> : IDisposable
    {
        private GCHandle _pinnedHandle;
        private bool _disposed;

        public PinnedArray(T[] array)
        {
            _pinnedHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
        }

        ~PinnedArray()
        {
            Dispose();
        }

        public T[] Target
        {
            get { return (T[])_pinnedHandle.Target; }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _pinnedHandle.Free();
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
