/*
 * Defines the request business object: a record synced through the f_request feed, whose
 * properties map feed columns, with computed lookups to related records, validation of its email
 * and recommendations fields, and display numbering. New objects get a request date in
 * InitializeNewObject, and PerformInternalValidation sets or clears named transient errors held by
 * the base class. When LogNumber is blank, the display number comes from a counter kept in the
 * Xamarin.Forms application properties, so reads of RequestNumberDisplay or RecordNumberForDisplay
 * draw on that shared counter. PullOpenRequests is a static entry point that searches matching
 * requests and saves each one with status P.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The attributes tie the class to the base data model: feed category, class and name, the Log
    /// column prefix, the LOG_PK key column, the linked-documents window, the item type id and the
    /// detail screen type. The syncable marker sets it apart from the static and dependent models
    /// in this namespace.
    /// </summary>
    [EvriDor.DataModel.MIVATIXSyncableModel]
    [EvriDor.DataModel.MIVATIXFeedCategory("TransactionBusinessObjects")]
    [EvriDor.DataModel.MIVATIXFeedClass("Request")]
    [EvriDor.DataModel.MIVATIXFeedName("f_request")]
    [EvriDor.DataModel.MIVATIXPrefix("Log")]
    [EvriDor.DataModel.MIVATIXLinkedDocumentsWindowId(1449)]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("LOG_PK")]
    [EvriDor.DataModel.MIVATIXItemTypeId(73)]
    [EvriDor.DataModel.MIVATIXDetailScreenType(typeof(PelroDex.Screens.WorkOrder.Request.DetailScreen))]
    public class MIVATIXRequest : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// Delegates to RequestNumberDisplay, so reading it while LogNumber is blank also takes the
        /// next temporary number from the shared counter.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return RequestNumberDisplay;
            }
        }

        /// <summary>
        /// Runs base initialization first, then stamps LogRequestDate with the device's local time
        /// rather than UTC.
        /// </summary>
        public override void InitializeNewObject()
        {
            base.InitializeNewObject();
            LogRequestDate = DateTime.Now;
        }

        /// <summary>
        /// Base validation runs first. Each check below sets or clears its own named transient
        /// error, so a later run can remove an error that an earlier run set once the input is
        /// corrected.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();
            if (!string.IsNullOrWhiteSpace(LogEmail))
            {
                // An email starting with # bypasses format validation and counts as acceptable,
                // while any other non-blank value must pass MIVATIXEmail.ValidateEmail. A blank or
                // whitespace-only email also clears the error, so the field is optional.
                if (LogEmail.StartsWith("#"))
                {
                    ClearTransientError("InternalEmailCheck");
                }
                else if (!EvriDor.DataModel.MIVATIXEmail.ValidateEmail(LogEmail))
                {
                    SetTransientError("InternalEmailCheck", EvriDor.MIVATIXUtility.Translate("iPadSystemMessages/msgEmailFormatInvalid", "The email address is invalid"));
                }
                else
                {
                    ClearTransientError("InternalEmailCheck");
                }
            }
            else
            {
                ClearTransientError("InternalEmailCheck");
            }
            // The already-addressed check runs only when technician preference 65 is missing or
            // its IntValue is not greater than zero. A null preference makes the lifted comparison
            // false, which the negation turns true. When the preference is positive the check is
            // skipped, and any AlreadyAddressedDescriptionCheck error from an earlier run is left
            // as it was.
            if (!(EvriDor.DataModel.MIVATIXTechnicianPref.GetPreferenceById(65L)?.IntValue > 0))
            {
                // Comparing to true treats a null LogAddressedInInsp as unchecked, and
                // whitespace-only comments count as missing. Example: LogAddressedInInsp true with
                // LogComments " " sets the error.
                if (LogAddressedInInsp == true && string.IsNullOrWhiteSpace(LogComments))
                {
                    SetTransientError("AlreadyAddressedDescriptionCheck", EvriDor.MIVATIXUtility.Translate("mGOInspectionFindings/msgAlreadyAddressedDescriptionRequired", "Recommendations are required when selecting the Already Addressed checkbox."));
                }
                else
                {
                    ClearTransientError("AlreadyAddressedDescriptionCheck");
                }
            }
        }

        /// <summary>
        /// Each lookup property is marked SQLite.Ignore, so it is not mapped as a column. Every
        /// read calls BelongsToLookup again with the current foreign key value.
        /// </summary>
        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXRequestType RequestType
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXRequestType>(LogLtId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXWorkOrder WorkOrder
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXWorkOrder>(LogWoId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXFacility Facility
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXFacility>(LogFdId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXBuilding Building
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXBuilding>(LogFbId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXFloor Floor
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXFloor>(LogFfId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXArea Area
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXArea>(LogFuId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXRegulatoryBody RegulatoryBody
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXRegulatoryBody>(LogRbId, false);
            }
        }

        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXRegulatoryCodeSections RegulatoryCode
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXRegulatoryCodeSections>(LogRcsId, false);
            }
        }

        /// <summary>
        /// Returns LogNumber when it has non-whitespace text; otherwise it builds a temporary
        /// label. Each such read advances the counter, so two reads of the same unsaved request
        /// give different labels, for example ones ending in 3 and then 4.
        /// </summary>
        [SQLite.Ignore]
        public string RequestNumberDisplay
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(LogNumber))
                {
                    return LogNumber;
                }
                else
                {
                    return AutogenerateTemporaryRequestNumber();
                }
            }
        }

        public override bool InheritsStateFromChildren { get { return false; } }
        /// <summary>
        /// SQLite.Ignore keeps LogCapId and LogFjId out of the local table, so their values live
        /// only on the in-memory object and are lost when it is reloaded from the database.
        /// </summary>
        [SQLite.Ignore]
        public long? LogCapId { get; set; }
        [SQLite.Ignore]
        public long? LogFjId { get; set; }
        /// <summary>
        /// Reports the most specific location key that is set, checking from LogFuId or the room
        /// number down to LogFdId, and returns -1 when none is set. Example: with LogFuId null,
        /// LogRoomNumber blank and LogFfId 5, the result is 8 even if LogFbId and LogFdId are also
        /// set.
        /// </summary>
        [SQLite.Ignore]
        public int LogLocation
        {
            get
            {
                // A room number alone is enough for this first case, even when LogFuId is null.
                if (LogFuId != null || !string.IsNullOrWhiteSpace(LogRoomNumber))
                {
                    return 7;
                }
                else if (LogFfId != null)
                {
                    return 8;
                }
                else if (LogFbId != null)
                {
                    return 9;
                }
                else if (LogFdId != null)
                {
                    return 10;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Searches through LiveSearch with raw constraints on log_acceptedDate, log_rejectedDate
        /// and lt_isKey, asking for unhydrated results and searching even when the criteria are
        /// empty. Each result is then marked as feed-state managed, given status P and saved, one
        /// after another in result order.
        /// </summary>
        public static async Task PullOpenRequests()
        {
            var requestsForSync = await EvriDor.DataModel.VStatic.For<PelroDex.DataModel.MIVATIXRequest>().LiveSearch(new Dictionary<string, object>()
            {
                { "log_acceptedDate|null", "0" },
                { "log_rejectedDate|null", "0" },
                {"lt_isKey", "0" },
                { "constraints", "log_acceptedDate,log_rejecteddate,lt_isKey" }
            }, new Dictionary<string, object>()
            {
                { "hydrated", false },
                { "rawConstraints", true },
                { "searchIfEmpty", true }
            });
            foreach (var request in requestsForSync)
            {
                // Results that are not MIVATIXRequest instances are skipped without error.
                if (request is PelroDex.DataModel.MIVATIXRequest currentRequest)
                {
                    // Both FeedStateManaged and StatusCode are set before SaveBusinessObject, so
                    // the save sees both values.
                    currentRequest.FeedStateManaged = true;
                    currentRequest.StatusCode = "P";
                    currentRequest.SaveBusinessObject(true);
                }
            }
        }

        /// <summary>
        /// Works as a write-only target: the getter returns null, and the setter copies the tag,
        /// description, item type and location ids from the given source. The value must not be
        /// null, because the setter reads its members directly. LogFfId is not copied, so a floor
        /// id set earlier stays. LogItemTypeId becomes null when the source is not a
        /// MIVATIXBusinessObject.
        /// </summary>
        [SQLite.Ignore]
        public ITMAMWI TargetMWIInformation
        {
            get
            {
                return null;
            }
            set
            {
                LogTagNumber = value.MWITagNumber;
                LogTagDescription = value.MWIDescription;
                LogItemTypeId = (value as EvriDor.DataModel.MIVATIXBusinessObject)?.ItemTypeId;
                LogFdId = value.MWIFdId;
                LogFbId = value.MWIFbId;
                LogFuId = value.MWIFuId;
                FuUnitNumber = value.MWIFuUnitNumber;
            }
        }

        /// <summary>
        /// Reads NextReqNumber from the application properties, falling back to 1 when the key is
        /// absent or its value is not a long. It stores that value plus one and returns the value
        /// it read, wrapped in asterisks after the btnNew translation. Example: a stored 4 returns
        /// a label ending in "4 *" and stores 5, while a missing key returns 1 and adds 2.
        /// </summary>
        public string AutogenerateTemporaryRequestNumber()
        {
            var applicationProperties = Xamarin.Forms.Application.Current.Properties;
            long nextRequestNumber = 1;
            if (applicationProperties.ContainsKey("NextReqNumber"))
            {
                nextRequestNumber = (applicationProperties["NextReqNumber"] as long?) ?? nextRequestNumber;
                applicationProperties["NextReqNumber"] = nextRequestNumber + 1;
            }
            else
            {
                applicationProperties.Add("NextReqNumber", nextRequestNumber + 1);
            }
            // The save task is not awaited, so the method returns before the properties are
            // written; the in-memory dictionary already holds the new value for the next call.
            Xamarin.Forms.Application.Current.SavePropertiesAsync();
            return $"* {EvriDor.MIVATIXUtility.Translate("iPadSystemMessages", "btnNew", "New")} {nextRequestNumber} *";
        }

        /// <summary>
        /// Unlike the properties below, this one carries no feed-name attribute; PullOpenRequests
        /// sets it to P before saving.
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Each property below is bound by its attribute to a feed column name, which can differ in
        /// case from the property name, for example LOG_acceptedDate for LogAcceptedDate.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("emailResponseEmailBody")]
        public string EmailResponseEmailBody { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("emailResponseEmailSubject")]
        public string EmailResponseEmailSubject { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("emailResponseType")]
        public int? EmailResponseType { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fb_code")]
        public string FbCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fd_code")]
        public string FdCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fo_code")]
        public string FoCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_unitID")]
        public string FuUnitNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_acceptedDate")]
        public System.DateTime? LogAcceptedDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_acceptedrejectedby")]
        public string LogAcceptedRejectedBy { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_AcceptedRejectedDate")]
        public System.DateTime? LogAcceptedRejectedDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_COMMENTS")]
        public string LogComments { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_CST_FK")]
        public long? LogCstId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_DP_FK")]
        public long? LogDpId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_Email")]
        public string LogEmail { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_FB_FK")]
        public long? LogFbId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_FD_FK")]
        public long? LogFdId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_FF_FK")]
        public long? LogFfId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_fo_fk")]
        public long? LogFoId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_FU_FK")]
        public long? LogFuId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_isPendingApproval")]
        public bool? LogIsPendingApproval { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_item_fk")]
        public long? LogItemId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_ItemType_fk")]
        public long? LogItemTypeId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_LT_FK")]
        public long? LogLtId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_NotifyMe")]
        public bool? LogNotifyMe { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_NUMBER")]
        public string LogNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_RC_FK")]
        public long? LogRcId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_rejectedDate")]
        public System.DateTime? LogRejectedDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_rejectedReason")]
        public string LogRejectedReason { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_REQUEST")]
        public string LogRequest { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_requestDate")]
        public System.DateTime? LogRequestDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_REQUESTOR")]
        public string LogRequestor { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_requestorPhone")]
        public string LogRequestorPhone { get; set; }

        /// <summary>
        /// LogRoomNumber and FuRoomNumber both declare the fu_roomNumber feed name, and LogLocation
        /// reads LogRoomNumber.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("fu_roomNumber")]
        public string LogRoomNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_SS_FK")]
        public long? LogSsId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_STATUS")]
        public string LogStatus { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_tagDescription")]
        public string LogTagDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_tagNumber")]
        public string LogTagNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("LOG_WO_FK")]
        public long? LogWoId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_description")]
        public string LtDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("wo_number")]
        public string WoNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("cpaNumber")]
        public string CpaNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_AddressedInInsp")]
        public bool? LogAddressedInInsp { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_classification")]
        public long? LogClassification { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_exposureFreq")]
        public string LogExposureFreq { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_findingCost")]
        public decimal? LogFindingCost { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_InspectionFinding")]
        public bool? LogInspectionFinding { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_peopleExposed")]
        public long? LogPeopleExposed { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_rb_fk")]
        public long? LogRbId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_rcs_fk")]
        public long? LogRcsId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_riskLevel")]
        public long? LogRiskLevel { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("log_scheduledCompDate")]
        public DateTime? LogScheduledCompDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_inspectionFinding")]
        public bool? LtInspectionFinding { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_isKey")]
        public bool? LtIsKey { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("proj_completion")]
        public DateTime? ProjCompletion { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("proj_number")]
        public string ProjNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("proj_statusDescription")]
        public string ProjStatusDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rb_name")]
        public string RbName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rcs_name")]
        public string RcsName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rcss_name")]
        public string RcssName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("wo_completionDate")]
        public DateTime? WoCompletionDate { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("wo_status")]
        public string WoStatus { get; set; }

        /// <summary>
        /// The attribute passes &gt;=7 alongside the column name. Unlike the other flags in this
        /// class, this bool is not nullable and defaults to false.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("hasLinkedDocument", ">=7")]
        public bool HasLinkedDocument { get; set; }


    }
}
