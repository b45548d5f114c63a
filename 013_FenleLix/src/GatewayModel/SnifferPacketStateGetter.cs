/*
 * Classifies a sniffer packet as Normal or Error for display. Only packets carrying Modbus data
 * are checked, and every other packet type is Normal.
 */
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.GatewayClasses;
using Adjustment.ModbusConfigurations.DeviceStructs;

namespace FenleLix.GatewayModel
{
    public static class SnifferPacketStateGetter
    {
        public static SnifferNoteState GetState(ISnifferPacket snifferPacket)
        {
            if (snifferPacket is SnifferPacketWithModbusData snifferPacketWithModbusData)
            {
                // Every branch of this switch returns Error, so any error code other than NoError
                // marks the packet as Error whatever its value.
                if (snifferPacketWithModbusData.ErrorCode != (uint)SnifferPacketErrorCode.NoError)
                {
                    switch (snifferPacketWithModbusData.ErrorCode)
                    {
                        case (byte)SnifferPacketErrorCode.Blocking:
                        case (byte)SnifferPacketErrorCode.Loop:
                        case (byte)SnifferPacketErrorCode.MaskOut:
                        case (byte)SnifferPacketErrorCode.PacketSentPreviously:
                        case (byte)SnifferPacketErrorCode.InvalidProtocol:
                        case (byte)SnifferPacketErrorCode.RequestQueueOverflow:
                            return SnifferNoteState.Error;
                        case (byte)SnifferPacketErrorCode.ReceivingRequestProcessing:
                            return SnifferNoteState.Error;
                        default:
                            return SnifferNoteState.Error;
                    }
                }

                // A frame that is present but has no message is Error. A packet with no frame at
                // all passes this check and the next one, and stays Normal.
                if (snifferPacketWithModbusData.ModbusFrame != null && snifferPacketWithModbusData.ModbusFrame.ModbusMessage == null)
                {
                    return SnifferNoteState.Error;
                }

                // A message of type ModbusError is Error even when the error code reports NoError.
                if (snifferPacketWithModbusData.ModbusFrame?.ModbusMessage is ModbusError)
                {
                    return SnifferNoteState.Error;
                }
            }

            return SnifferNoteState.Normal;
        }
    }
}
