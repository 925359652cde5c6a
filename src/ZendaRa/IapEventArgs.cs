/*
 * Event arguments carrying whether a purchase succeeded and its product id, both set by the
 * constructor.
 */
using System;

namespace ZendaRa
{
    public class IapEventArgs : EventArgs
    {
        public IapEventArgs(bool success, string id)
        {
            Success = success;
            iapProductId = id;
        }

        public virtual bool Success { get; set; }

        public virtual string iapProductId { get; set; }
    }
}
