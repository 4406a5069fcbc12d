/*
 * Maps an entry of the static lookup f_OTPType, keyed by otp_pk, onto a code, a description, a
 * nullable otp_rc_fk key and an active flag.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("OTPType")]
    [MIVATIXFeedName("f_OTPType")]
    [MIVATIXPrefix("Otp")]
    [MIVATIXPrimaryKeyFeedName("otp_pk")]
    public class TMAOTPType : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("otp_code")]
        public string OtpCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("otp_description")]
        public string OtpDescription
        {
            get;
            set;
        }

        [MIVATIXFeedName("otp_rc_fk")]
        public long? OtpRcID
        {
            get;
            set;
        }

        /// <summary>
        /// New entries default to active unless the feed sets this to false.
        /// </summary>
        [MIVATIXFeedName("otp_active")]
        public bool OtpActive { get; set; } = true;

    }
}
