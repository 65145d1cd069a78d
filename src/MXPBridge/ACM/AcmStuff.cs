/*
 * Plain value structs that carry access-control data as strings: a door with its controller,
 * reader, state and mode; an access event; and a user record. Each constructor only copies its
 * arguments into the fields of the same name, with no parsing or checks, so every value, including
 * the open and locked flags, stays text.
 */
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using MXSHARE;

namespace MXPBridge.ACM
{
    /* ACM: Access Control Methods */

    #region Structs

    public struct DoorSrc
    {
        // Source of doors names and ids.
        // Note: key = controllerId +":"+ doorId
        public string CtrlId;
        public string CtrlName;
        public string DoorId;
        public string DoorName;

        public string ReadId;  // similar to doorId unless 1 to n
        public string ReadName;

        public string DoorState;
        public string DoorMode;

        /// <summary>
        /// All eight fields are set here; a DoorSrc made without this constructor has every field
        /// null.
        /// </summary>
        public DoorSrc(string ctrlId, string ctrlName, string doorId, string doorName, string readId, string readName, string doorState, string doorMode)
        {
            this.CtrlId = ctrlId;
            this.CtrlName = ctrlName;
            this.DoorId = doorId;
            this.DoorName = doorName;
            this.ReadId = readId;
            this.ReadName = readName;
            this.DoorState = doorState;
            this.DoorMode = doorMode;
        }
    }

    public struct AcmEvent
    {
        //xpTime,doorId,doorRdrId,userId,eventName,eventType,message  "xpTime,doorId,doorRdrId,userId,eventType,message,eventName"  _SOH_

        public string XpTime;
        public string DoorId;
        public string DoorRdrId;
        public string UserId;
        public string EventName;
        public string EventType;
        public string Message;
        public string IsOpen;
        public string IsLocked;
        public string Badge;

        /// <summary>
        /// The parameter order is eventType, message, eventName, which matches the second list in
        /// the comment above rather than the field order, so positional callers must pass the event
        /// type before the message and the name.
        /// </summary>
        public AcmEvent(string xpTime, string doorId, string doorRdrId, string userId, string eventType, string message, string eventName,
                        string isOpen, string isLocked, string badge)
        {
            this.XpTime = xpTime;
            this.DoorId = doorId;
            this.DoorRdrId = doorRdrId;
            this.UserId = userId;
            this.EventType = eventType;
            this.Message = message;
            this.EventName = eventName;
            this.IsOpen = isOpen;
            this.IsLocked = isLocked;
            this.Badge = badge;
        }
        /// <summary>
        /// Shows only the reader id, event type, message and event name; the time, door, user,
        /// badge and the open and locked flags are left out.
        /// </summary>
        public override string ToString()
        {
            return "doorRdrId(" + DoorRdrId + ") evntTyp(" + EventType + ") msg(" + Message + ") evntNam(" + EventName + ")";
        }
    }

    public struct AcmUser
    {
        //idInitials,firstName,lastName,userIdString,picFile "initLst,frstName,lastName,userId,picFile"  _SOH_ 

        public string IdInitials;
        public string FirstName;
        public string LastName;
        public string UserIdString;
        public string PicFile;

        public AcmUser(string idInitials, string firstName, string lastName, string userIdString, string picFile)
        {
            this.IdInitials = idInitials;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.UserIdString = userIdString;
            this.PicFile = picFile;
        }
    }
    #endregion
}
