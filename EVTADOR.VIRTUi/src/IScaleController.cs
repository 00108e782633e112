using System;
using System.Linq;

namespace EVTADOR.VIRTUi
{
    ///<Summary>
    /// The enum which specifies the weigh mode of the VIRTUi scale.
    ///</Summary>
    public enum WeighMode
    {
        /// <summary>
        /// The scale is in gross weight mode.
        /// </summary>
        Gross,
        /// <summary>
        /// The scale is in net weight mode.
        /// </summary>
        Net       
    }

    ///<Summary>
    /// The enum which specifies the tare function of the VIRTUi scale.
    ///</Summary>
    public enum TareFunctions
    {
        /// <summary>
        /// Both push button and key tare are available.
        /// </summary>
        [iQube.EdpEnum("BOTH"), iQube.EdpEnumDescription("Both")]
        Both,
        /// <summary>
        /// Tare functions are not available.
        /// </summary>
        [iQube.EdpEnum("NOTARE"), iQube.EdpEnumDescription("No Tare")]
        None,
        /// <summary>
        /// Only push button tare is available.
        /// </summary>
        [iQube.EdpEnum("PBTARE"), iQube.EdpEnumDescription("Push Button Tare Only")]
        PushButton,
        /// <summary>
        /// Only keyed tare is available.
        /// </summary>
        [iQube.EdpEnum("KEYED"),iQube.EdpEnumDescription("Keyed Tare Only")]
        Keyed
    }
}

namespace EVTADOR.VIRTUi.Scale
{
    /// <summary>
    /// Defines the behavior for a scale in VIRTUi.
    /// </summary>
    public interface IScaleController
    {
        /// <summary>
        /// Gets or sets a value indicating whether the scale is enabled.
        /// </summary>
        /// <value><c>true</c> if the scale is enabled; otherwise, <c>false</c>.</value>
        bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Reinitializes the scale controller.
        /// </summary>
        void Reinitialize();

        /// <summary>
        /// Event raised when a keyed tare is required.
        /// </summary>
        event EventHandler<KeyedTareRequiredEventArgs> KeyedTareRequired;

        /// <summary>
        /// The name of the scale object.
        /// </summary>
        string Name
        {
            get;
        }
        
        /// <summary>
        /// Event raised on the update message upon startup of the controller.
        /// </summary>
        event EventHandler<UpdatePacketReceivedEventArgs> UpdatePacketReceived;

        /// <summary>
        /// Event raised when the weight is available from the scale.
        /// </summary>
        event EventHandler<WeightAvailableEventArgs> WeightAvailable;

        /// <summary>
        /// These three labels correspond to Capacity, CLCLabel and SecCLabel carried by
        /// UpdatePacketReceivedEventArgs.
        /// </summary>
        string CapacityLabel
        {
            get;
        }

        string ClcLabel
        {
            get;
        }

        /// <summary>
        /// Sets the scale to demonstration mode.
        /// </summary>
        bool DemoMode
        {
            get;
            set;
        }

        /// <summary>
        /// The scale number.
        /// </summary>
        int ScaleNumber
        {
            // Zero based position, matching the index in IIndicator.Scales.
            get;
        }

        string SecLabel
        {
            get;
        }

        /// <summary>
        /// Gets the weight snapshot.
        /// </summary>
        /// <value>The weight snapshot.</value>
        WeightSnapshot Snapshot
        {
            // A new or mutated snapshot may be given on each read, so copy any values that must
            // stay fixed.
            get;
        }

        /// <summary>
        /// Clears the tare.
        /// </summary>
        void ClearTare();

        /// <summary>
        /// Performs a print.
        /// </summary>
        void Print();

        /// <summary>
        /// Sets the scale as the current scale.
        /// </summary>
        void SetAsCurrentScale();

        /// <summary>
        /// Tares the scale.
        /// </summary>
        void TareScale();

        /// <summary>
        /// Toggles the units.
        /// </summary>
        void ToggleUnits();

        /// <summary>
        /// Toggles the weigh mode.
        /// </summary>
        void ToggleWeighMode();

        /// <summary>
        /// Zeroes the scale.
        /// </summary>
        void ZeroScale();
    }

}
