/*
 * Wraps one TicketCeStatusType as an immutable header key with value equality, so headers for the
 * same status compare equal and hash alike.
 */
using System;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public class TicketCeListHeader : IEquatable<TicketCeListHeader>
    {
        private readonly TicketCeStatusType _status_type;

        public TicketCeListHeader(TicketCeStatusType status_type) 
        {
            _status_type = status_type;   
        }

        public TicketCeStatusType StatusType => _status_type;

        #region IEquatable

        public bool Equals(TicketCeListHeader other) {
            // The `is object` test rejects null, which also covers Equals(object) when its cast
            // yields null.
            return other is object && other._status_type == _status_type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TicketCeListHeader);
        }

        public override int GetHashCode()
        {
            // Hashes the ToString text, which contains only the status, so equal headers give
            // equal hashes.
            return $"{this}".GetHashCode();
        }

        public override string ToString()
        {
            return $"[{nameof(TicketCeListHeader)}: {nameof(_status_type)}={_status_type}]";
        }

        #endregion
    }
}
