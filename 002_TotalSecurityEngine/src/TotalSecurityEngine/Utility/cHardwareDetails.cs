/*
 * Holds a snapshot of hardware and operating-system details for one machine: string fields plus
 * one virtual-machine flag, each behind a get/set property that stores and returns the value
 * unchanged, with no validation, parsing or derived values.
 */
using System;

namespace TotalSecurityEngine.Utility
{
   
    /// <summary>
    /// Serializable marks the class for runtime serialization, which works on the private fields
    /// rather than the properties, so renaming or removing a field changes the serialized shape
    /// that saved or sent copies depend on.
    /// </summary>
    [Serializable]
    public class cHardwareDetails
    {
        /// <summary>
        /// Every string field starts as null until a caller assigns it, so readers of these
        /// properties must handle null as well as empty text.
        /// </summary>
        private string _systemType;

        private string _ComputerName;

        private string _ProcessorName;

        private string _BoardMaker;

        private string _BoardProductId;

        private string _BoardDetails;

        private string _PhysicalMemory;

        private string _CPUManuFacturer;

        private string _sSoundDevice;
        private string _sDriverDetails;
        private string _sOsImage;
        private string _sOS;
        private string _sGraphicsCardInfo;
        /// <summary>
        /// Defaults to false, so an instance that was never filled in reports a non-virtual
        /// machine.
        /// </summary>
        private bool _bIsVirtualMachine;
        private string _sDisplayOS;
        public string systemType
        {
            get { return _systemType; }
            set { _systemType = value; }
        }

        public string ComputerName
        {
            get { return _ComputerName; }
            set { _ComputerName = value; }
        }

        public string ProcessorName
        {
            get { return _ProcessorName; }
            set { _ProcessorName = value; }
        }

        public string BoardMaker
        {
            get { return _BoardMaker; }
            set { _BoardMaker = value; }
        }

        public string BoardProductId
        {
            get { return _BoardProductId; }
            set { _BoardProductId = value; }
        }

        public string BoardDetails
        {
            get { return _BoardDetails; }
            set { _BoardDetails = value; }
        }

        public string PhysicalMemory
        {
            get { return _PhysicalMemory; }
            set { _PhysicalMemory = value; }
        }

        public string CPUManuFacturer
        {
            get { return _CPUManuFacturer; }
            set { _CPUManuFacturer = value; }
        }


        public string SoundDevice
        {
            get { return _sSoundDevice; }
            set { _sSoundDevice = value; }
        }

        public string DriverDetails
        {
            get { return _sDriverDetails; }
            set { _sDriverDetails = value; }
        }

        public string OS
        {
            get { return _sOS; }
            set { _sOS = value; }
        }

        public string GraphicsCardInfo
        {
            get { return _sGraphicsCardInfo; }
            set { _sGraphicsCardInfo = value; }
        }


        public bool IsVirtualMachine
        {
            get { return _bIsVirtualMachine; }
            set { _bIsVirtualMachine = value; }
        }

        public string sOsImage
        {
            get { return _sOsImage; }
            set { _sOsImage = value; }
        }

        public string DisplayOS
        {
            get { return _sDisplayOS; }
            set { _sDisplayOS = value; }
        }

        /// <summary>
        /// Declared apart from the other fields but serialized and exposed the same way, through
        /// OSEdition.
        /// </summary>
        private string _sOSEdition;
        public string OSEdition
        {
            get { return _sOSEdition; }
            set { _sOSEdition = value; }
        }
    }
}/// End Namespace
