/*
 * Base type whose virtual properties describe gold, diamond, ad and purchase requirements and an
 * object type; each returns its default unless overridden.
 */
using UnityEngine;

namespace ZendaRa
{
    public class ZendaRaObject
    {
        public virtual int GoldNeed { get; }
        public virtual int DiamondNeed { get; }
        public virtual int AdsNeed { get; }
        public virtual string IapProductId { get; }
        public virtual int AdsFinished { get; set; }
        public virtual bool PrivateAds { get; }
        public virtual ZendaRaObjectType ObjectType { get; }
    }
}
