/*
 * Builds the task identity tab in code by setting the screen metadata and creating the named
 * controls. It nests them in a scrolling details stack above a fixed 50-high toolbar. Each control
 * binds to a model field by its FieldName string. Predicate strings set when controls show, are
 * enabled or are required.
 */
using EvriDor.UI;
using PelroDex.UI;
using Xamarin.Forms;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class IdentityTab : MIVATIXDetailPage
    {
        // The named controls that InitializeComponent builds.
        MIVATIXBooleanView shutdownNotification;
        MIVATIXTextFieldLookup taskTypeLookup;
        /// <summary>
        /// Filtered by the task type lookup's value; on selection, its listeners overwrite the
        /// description and both trade controls from the chosen entry's FoDescription and FoFtrID.
        /// </summary>
        MIVATIXTextFieldLookup taskLookup;
        MIVATIXBooleanView bv_checksReq;
        Image checksReqImage;
        MIVATIXEntry task_description;
        /// <summary>
        /// The single and multi trade controls share one handler, and ShowAsMultiTrade decides
        /// which one is visible.
        /// </summary>
        MIVATIXTextFieldLookup singleTradeLookup;
        MIVATIXMultiValueSelectField multiTradeLookup;
        MIVATIXTextFieldLookup failureLookup;
        MIVATIXDatePicker closeDT;
        MIVATIXDatePicker finishDT;
        MIVATIXBooleanView bv_laborRequired;
        MIVATIXLabel lblLaborRequired;
        MIVATIXCheckboxField finishChkBox;
        MIVATIXCheckboxField closeChkBox;
        MIVATIXCheckboxField cbox_sched;
        MIVATIXBooleanView bv_assignedToSelf;
        MIVATIXButton acknowledge_button;
        MIVATIXSimpleButton btnLabor;
        BoxView laborDivider;
        MIVATIXSimpleButton btnParts;
        BoxView partsDivider;
        MIVATIXSimpleButton btnOther;
        BoxView otherDivider;
        MIVATIXSimpleButton btnTestItems;
        BoxView testItemsDivider;
        MIVATIXTimerStartStopButton btnTimer;
        BoxView timerDivider;
        MIVATIXBooleanView bv_GI;

        private void InitializeComponent()
        {
            this.ScreenName = "mGOWorkOrderTask";
            this.ControlName = "title";
            this.Title = "_Identity";
            this.Icon = "task.png";
            this.ReadOnlyIf = "WorkOrderTaskCanBeEdited == false";

            // Named controls
            shutdownNotification = new MIVATIXBooleanView();
            taskTypeLookup = new MIVATIXTextFieldLookup();
            taskLookup = new MIVATIXTextFieldLookup();
            bv_checksReq = new MIVATIXBooleanView();
            checksReqImage = new Image();
            task_description = new MIVATIXEntry();
            singleTradeLookup = new MIVATIXTextFieldLookup();
            multiTradeLookup = new MIVATIXMultiValueSelectField();
            failureLookup = new MIVATIXTextFieldLookup();
            closeDT = new MIVATIXDatePicker();
            finishDT = new MIVATIXDatePicker();
            bv_laborRequired = new MIVATIXBooleanView();
            lblLaborRequired = new MIVATIXLabel();
            finishChkBox = new MIVATIXCheckboxField();
            closeChkBox = new MIVATIXCheckboxField();
            cbox_sched = new MIVATIXCheckboxField();
            bv_assignedToSelf = new MIVATIXBooleanView();
            acknowledge_button = new MIVATIXButton();
            btnLabor = new MIVATIXSimpleButton();
            laborDivider = new BoxView();
            btnParts = new MIVATIXSimpleButton();
            partsDivider = new BoxView();
            btnOther = new MIVATIXSimpleButton();
            otherDivider = new BoxView();
            btnTestItems = new MIVATIXSimpleButton();
            testItemsDivider = new BoxView();
            btnTimer = new MIVATIXTimerStartStopButton();
            timerDivider = new BoxView();
            bv_GI = new MIVATIXBooleanView();

            // Details
            StackLayout detailsStack = new StackLayout();

            MIVATIXLabel woNumberLabel = new MIVATIXLabel();
            woNumberLabel.FieldName = "WoNumberDisplay";
            woNumberLabel.Margin = new Thickness(0, 0, 0, 4);
            woNumberLabel.FontAttributes = FontAttributes.Italic;
            woNumberLabel.TextColor = Color.Blue;
            detailsStack.Children.Add(woNumberLabel);

            shutdownNotification.FieldName = "JobLibrary.FoShutdownNotification";
            shutdownNotification.HideIfTrue = false;
            shutdownNotification.Margin = new Thickness(0, 0, 0, 12);
            MIVATIXLabel shutdownLabel = new MIVATIXLabel();
            shutdownLabel.Text = "SHUTDOWN NOTIFICATION REQUIRED";
            shutdownLabel.ControlName = "lblShutdownNotification";
            shutdownLabel.TextColor = Color.Red;
            shutdownLabel.HorizontalTextAlignment = TextAlignment.Center;
            shutdownNotification.Content = shutdownLabel;
            detailsStack.Children.Add(shutdownNotification);

            MIVATIXBooleanView pendingView = new MIVATIXBooleanView();
            pendingView.FieldName = "IsPending";
            MIVATIXLabel requiresAuthLabel = new MIVATIXLabel();
            requiresAuthLabel.Text = "Authorization Required";
            requiresAuthLabel.ControlName = "lblTaskRequiresAuth";
            pendingView.Content = requiresAuthLabel;
            detailsStack.Children.Add(pendingView);

            MIVATIXLabel taskTypeLabel = new MIVATIXLabel();
            taskTypeLabel.Text = "_TaskType";
            taskTypeLabel.ControlName = "lblTaskType";
            detailsStack.Children.Add(taskTypeLabel);

            taskTypeLookup.FieldName = "WotaskFjCombinedId";
            taskTypeLookup.ControlName = "txtTaskType";
            taskTypeLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXJobType";
            taskTypeLookup.EntityLabelFieldName = "FjDescription";
            taskTypeLookup.EntityNotesFieldName = "FjCode";
            taskTypeLookup.PredicateStringFromChild = "Id = %@.SelectedObject.FoFjId";
            taskTypeLookup.EnableIf = "(CurrentWorkOrder.CanEditAllFieldsOnTask == true)";
            detailsStack.Children.Add(taskTypeLookup);

            StackLayout taskRow = new StackLayout();
            taskRow.Orientation = StackOrientation.Horizontal;

            StackLayout taskColumn = new StackLayout();
            taskColumn.HorizontalOptions = LayoutOptions.FillAndExpand;

            MIVATIXLabel taskLabel = new MIVATIXLabel();
            taskLabel.Text = "_Task";
            taskLabel.ControlName = "lblTask";
            taskColumn.Children.Add(taskLabel);

            taskLookup.FieldName = "WotaskFoId";
            taskLookup.ControlName = "txtTask";
            taskLookup.ControlManipulated += TaskLookupValueChanged;
            taskLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXJobLibrary";
            taskLookup.EntityLabelFieldName = "FoCode";
            taskLookup.EntityNotesFieldName = "FoDescription";
            taskLookup.LabelFieldName = "FoCode";
            taskLookup.PredicateStringFromParent = "FoFjId = %@";
            taskLookup.AdditionalPredicateString = "((RcLinksSpecial contains %@.RcSearchTargetForTaskCode) and (FoActive == True))";
            taskLookup.EnableIf = "CurrentWorkOrder.CanEditAllFieldsOnTask == True";
            taskLookup.ParentControl = taskTypeLookup;
            taskLookup.IsParentControlValueRequired = false;

            MIVATIXNotificationListenerEntry descriptionListener = new MIVATIXNotificationListenerEntry();
            descriptionListener.Target = task_description;
            descriptionListener.ValueFieldName = "FoDescription";
            descriptionListener.NotifyOnBlankValues = true;
            descriptionListener.ShouldOverwriteValue = true;
            taskLookup.NotificationListeners.Add(descriptionListener);

            MIVATIXNotificationListenerEntry singleTradeListener = new MIVATIXNotificationListenerEntry();
            singleTradeListener.Target = singleTradeLookup;
            singleTradeListener.ValueFieldName = "FoFtrID";
            singleTradeListener.ShouldOverwriteValue = true;
            taskLookup.NotificationListeners.Add(singleTradeListener);

            MIVATIXNotificationListenerEntry multiTradeListener = new MIVATIXNotificationListenerEntry();
            multiTradeListener.Target = multiTradeLookup;
            multiTradeListener.ValueFieldName = "FoFtrID";
            multiTradeListener.ShouldOverwriteValue = true;
            taskLookup.NotificationListeners.Add(multiTradeListener);

            taskColumn.Children.Add(taskLookup);
            taskRow.Children.Add(taskColumn);

            bv_checksReq.FieldName = "HasRequiredUncompletedChecks";
            bv_checksReq.VisiblePredicateString = "HasRequiredUncompletedChecks";
            checksReqImage.WidthRequest = 50;
            checksReqImage.VerticalOptions = LayoutOptions.FillAndExpand;
            checksReqImage.HorizontalOptions = LayoutOptions.Center;
            checksReqImage.Aspect = Aspect.AspectFit;
            checksReqImage.Margin = new Thickness(0, 10, 0, 10);
            TapGestureRecognizer checksReqTap = new TapGestureRecognizer();
            checksReqTap.Tapped += ShowChecksRequiredMessage;
            checksReqImage.GestureRecognizers.Add(checksReqTap);
            bv_checksReq.Content = checksReqImage;
            taskRow.Children.Add(bv_checksReq);

            detailsStack.Children.Add(taskRow);

            MIVATIXLabel taskDescLabel = new MIVATIXLabel();
            taskDescLabel.Text = "_Task Description";
            taskDescLabel.ControlName = "lblTaskDesc";
            detailsStack.Children.Add(taskDescLabel);

            task_description.FieldName = "FoDescription";
            task_description.EnableIf = "true == false";
            task_description.ControlName = "txtTaskDesc";
            detailsStack.Children.Add(task_description);

            MIVATIXLabel tradeLabel = new MIVATIXLabel();
            tradeLabel.Text = "_Trade";
            tradeLabel.ControlName = "lblTrade";
            detailsStack.Children.Add(tradeLabel);

            MIVATIXBooleanView singleTradeView = new MIVATIXBooleanView();
            singleTradeView.VisiblePredicateString = "ShowAsMultiTrade == false";
            singleTradeLookup.FieldName = "WotaskFtrId";
            singleTradeLookup.ControlName = "txtSingleTrade";
            singleTradeLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXTrade";
            singleTradeLookup.EntityLabelFieldName = "FtrCode";
            singleTradeLookup.EntityNotesFieldName = "FtrDescription";
            singleTradeLookup.EnableIf = "CurrentWorkOrder.CanEditAllFieldsOnTask == 1";
            singleTradeLookup.ControlManipulated += TradeLookupValueChanged;
            singleTradeLookup.AlwaysRequireIf = "(ForceTrades == true) and (CurrentWorkOrder.CanEditAllFieldsOnTask == 1)";
            singleTradeView.Content = singleTradeLookup;
            detailsStack.Children.Add(singleTradeView);

            MIVATIXBooleanView multiTradeView = new MIVATIXBooleanView();
            multiTradeView.VisiblePredicateString = "ShowAsMultiTrade == true";
            multiTradeLookup.FieldName = "TradeIdListString";
            multiTradeLookup.ControlName = "txtTrade";
            multiTradeLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXTrade";
            multiTradeLookup.EntityLabelFieldName = "FtrCode";
            multiTradeLookup.EntityNotesFieldName = "FtrDescription";
            multiTradeLookup.EnableIf = "CurrentWorkOrder.CanEditAllFieldsOnTask == 1";
            multiTradeLookup.ControlManipulated += TradeLookupValueChanged;
            multiTradeLookup.AlwaysRequireIf = "(ForceTrades == true) and (CurrentWorkOrder.CanEditAllFieldsOnTask == 1)";
            multiTradeView.Content = multiTradeLookup;
            detailsStack.Children.Add(multiTradeView);

            MIVATIXLabel failureLabel = new MIVATIXLabel();
            failureLabel.Text = "_Failure";
            failureLabel.ControlName = "lblFailure";
            detailsStack.Children.Add(failureLabel);

            failureLookup.FieldName = "WotaskFaId";
            failureLookup.ControlName = "txtFailure";
            failureLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXFailureCode";
            failureLookup.EntityLabelFieldName = "FaCode";
            failureLookup.EntityNotesFieldName = "FaDescription";
            failureLookup.SecondaryParentControl = taskTypeLookup;
            failureLookup.PredicateStringFromSecondaryParent = "((FaFjId == %@) or (FaFjId == nil))";
            failureLookup.ControlManipulated += FailureLookupChanged;
            failureLookup.ResyncOnSelection = false;
            detailsStack.Children.Add(failureLookup);

            MIVATIXLabel completionLabel = new MIVATIXLabel();
            completionLabel.Text = "_Completion Date";
            completionLabel.ControlName = "lblCompletion";
            detailsStack.Children.Add(completionLabel);

            closeDT.FieldName = "WotaskCompletionDate";
            closeDT.ControlManipulated += CloseDateValueChanged;
            closeDT.ControlName = "txtCompletion";
            closeDT.IncludeTime = true;
            closeDT.DisableFutureDates = true;
            closeDT.EnableIf = "(CanSetCloseDateOnTask == true)";
            detailsStack.Children.Add(closeDT);

            MIVATIXLabel finishDateLabel = new MIVATIXLabel();
            finishDateLabel.Text = "_Finish Date";
            finishDateLabel.ControlName = "lblFinishDate";
            detailsStack.Children.Add(finishDateLabel);

            finishDT.FieldName = "WotaskFinishDate";
            finishDT.ControlManipulated += FinishDateValueChanged;
            finishDT.ControlName = "txtFinishDate";
            finishDT.IncludeTime = true;
            finishDT.DisableFutureDates = true;
            finishDT.EnableIf = "(CanSetFinishDateOnTask == true)";
            detailsStack.Children.Add(finishDT);

            bv_laborRequired.FieldName = "ShowLaborRequired";
            bv_laborRequired.VisiblePredicateString = "ShowLaborRequired == true";
            bv_laborRequired.HorizontalOptions = LayoutOptions.Center;
            bv_laborRequired.Padding = new Thickness(0, 4, 0, 0);
            lblLaborRequired.Text = "Labor Required";
            lblLaborRequired.ControlName = "lblLaborRequired";
            lblLaborRequired.TextColor = Color.Blue;
            lblLaborRequired.HorizontalTextAlignment = TextAlignment.Center;
            bv_laborRequired.Content = lblLaborRequired;
            detailsStack.Children.Add(bv_laborRequired);

            // Status checkboxes
            StackLayout checkboxRow = new StackLayout();
            checkboxRow.Orientation = StackOrientation.Horizontal;

            StackLayout leftChecks = new StackLayout();
            leftChecks.Orientation = StackOrientation.Vertical;
            leftChecks.HorizontalOptions = LayoutOptions.StartAndExpand;
            leftChecks.Padding = new Thickness(4, 0, 0, 0);

            finishChkBox.FieldName = "WotaskFinishTask";
            finishChkBox.ControlName = "chkFinishTask";
            finishChkBox.Text = "_Finish Task";
            finishChkBox.TextControlName = "lblFinishTask";
            finishChkBox.ControlModified += FinishChkBoxValueChanged;
            finishChkBox.EnableIf = "CanSetFinishDateOnTask";
            leftChecks.Children.Add(finishChkBox);

            MIVATIXCheckboxField notLocatedCheck = new MIVATIXCheckboxField();
            notLocatedCheck.FieldName = "WotaskNotLocated";
            notLocatedCheck.ControlName = "chkNotLocated";
            notLocatedCheck.Text = "_Not Located";
            notLocatedCheck.TextControlName = "lblNotLocated";
            leftChecks.Children.Add(notLocatedCheck);

            MIVATIXCheckboxField workNotDoneCheck = new MIVATIXCheckboxField();
            workNotDoneCheck.FieldName = "WotaskWorkNotDone";
            workNotDoneCheck.ControlName = "chkWorkNotDone";
            workNotDoneCheck.Text = "_Work Not Done";
            workNotDoneCheck.TextControlName = "lblWorkNotDone";
            leftChecks.Children.Add(workNotDoneCheck);

            checkboxRow.Children.Add(leftChecks);

            StackLayout rightChecks = new StackLayout();
            rightChecks.Orientation = StackOrientation.Vertical;
            rightChecks.HorizontalOptions = LayoutOptions.CenterAndExpand;
            rightChecks.Padding = new Thickness(0, 0, 4, 0);

            closeChkBox.FieldName = "WotaskCloseTask";
            closeChkBox.ControlName = "chkCloseTask";
            closeChkBox.Text = "_Close Task";
            closeChkBox.TextControlName = "lblCloseTask";
            closeChkBox.ControlModified += CloseChkBoxValueChanged;
            closeChkBox.EnableIf = "CanSetCloseDateOnTask";
            rightChecks.Children.Add(closeChkBox);

            cbox_sched.FieldName = "TaskCloseSchedule";
            cbox_sched.ControlName = "chkCloseSchedule";
            cbox_sched.Text = "_Close Schedule";
            cbox_sched.TextControlName = "lblCloseSchedule";
            rightChecks.Children.Add(cbox_sched);

            MIVATIXCheckboxField failedPMCheck = new MIVATIXCheckboxField();
            failedPMCheck.FieldName = "WotaskFailedPM";
            failedPMCheck.ControlName = "chkFailedPM";
            failedPMCheck.Text = "_Failed PM";
            failedPMCheck.TextControlName = "lblFailedPM";
            rightChecks.Children.Add(failedPMCheck);

            checkboxRow.Children.Add(rightChecks);
            detailsStack.Children.Add(checkboxRow);

            bv_assignedToSelf.FieldName = "OriginatedOnDevice";
            bv_assignedToSelf.Padding = new Thickness(4, 0, 0, 0);
            bv_assignedToSelf.VisiblePredicateString = "AllowAssignToSelf == true";
            MIVATIXCheckboxField assignedToSelfCheck = new MIVATIXCheckboxField();
            assignedToSelfCheck.FieldName = "WotaskAssignedToMyself";
            assignedToSelfCheck.ControlName = "chkAssignedToSelf";
            assignedToSelfCheck.Text = "_Assigned to Self";
            assignedToSelfCheck.TextControlName = "lblAssignedToSelf";
            bv_assignedToSelf.Content = assignedToSelfCheck;
            detailsStack.Children.Add(bv_assignedToSelf);

            // Resolution
            MIVATIXBooleanView resolutionView = new MIVATIXBooleanView();
            resolutionView.FieldName = "AllowResolution";
            MIVATIXStackLayout resolutionStack = new MIVATIXStackLayout();

            MIVATIXLabel resolutionLabel = new MIVATIXLabel();
            resolutionLabel.Text = "_Resolution";
            resolutionLabel.ControlName = "lblResolution";
            resolutionStack.Children.Add(resolutionLabel);

            MIVATIXTextFieldLookup resolutionLookup = new MIVATIXTextFieldLookup();
            resolutionLookup.FieldName = "WotaskResolutionId";
            resolutionLookup.ControlName = "txtResolution";
            resolutionLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXJobLibraryResolutionLink";
            resolutionLookup.EntityLabelFieldName = "ResolutionDescription";
            resolutionLookup.LabelFieldName = "ResolutionDescription";
            resolutionLookup.PredicateStringFromSecondaryParent = "FoId = %@";
            resolutionLookup.SecondaryParentControl = taskLookup;
            resolutionLookup.AlwaysRequireIf = "((WotaskCompletionDate != null) and (AllowResolution == 1) and (JobLibrary.FoRequireResolution == 1))";
            resolutionStack.Children.Add(resolutionLookup);

            resolutionView.Content = resolutionStack;
            detailsStack.Children.Add(resolutionView);

            // Acknowledgement
            MIVATIXBooleanView requestAckView = new MIVATIXBooleanView();
            requestAckView.FieldName = "ShouldRequestAcknowledgement";
            acknowledge_button.Clicked += Acknowledge_Clicked;
            acknowledge_button.ControlName = "btnAcknowledge";
            acknowledge_button.Text = "_Acknowledge";
            requestAckView.Content = acknowledge_button;
            detailsStack.Children.Add(requestAckView);

            MIVATIXBooleanView showAckView = new MIVATIXBooleanView();
            showAckView.FieldName = "ShouldShowAcknowledgement";
            MIVATIXLabel acknowledgedLabel = new MIVATIXLabel();
            acknowledgedLabel.Text = "_Acknowledged";
            acknowledgedLabel.ControlName = "lblAcknowledged";
            showAckView.Content = acknowledgedLabel;
            detailsStack.Children.Add(showAckView);

            ScrollView detailsScroll = new ScrollView();
            detailsScroll.VerticalOptions = LayoutOptions.FillAndExpand;
            detailsScroll.Content = detailsStack;

            StackLayout detailsContainer = new StackLayout();
            detailsContainer.Padding = new Thickness(5, 0, 5, 0);
            detailsContainer.Children.Add(detailsScroll);

            // Bottom toolbar
            StackLayout toolbar = new StackLayout();
            toolbar.Orientation = StackOrientation.Horizontal;
            toolbar.BackgroundColor = Color.FromRgb(22, 124, 188);
            toolbar.HeightRequest = 50;
            toolbar.HorizontalOptions = LayoutOptions.FillAndExpand;
            toolbar.VerticalOptions = LayoutOptions.CenterAndExpand;

            SetupToolbarButton(btnLabor, "_Labor", "btnChargeLabor");
            btnLabor.Activated += BtnLaborClicked;
            toolbar.Children.Add(btnLabor);
            SetupDivider(laborDivider);
            toolbar.Children.Add(laborDivider);

            SetupToolbarButton(btnParts, "_Parts", "btnChargeParts");
            btnParts.Activated += BtnPartsClicked;
            toolbar.Children.Add(btnParts);
            SetupDivider(partsDivider);
            toolbar.Children.Add(partsDivider);

            SetupToolbarButton(btnOther, "_Other", "btnChargeOther");
            btnOther.Activated += BtnOtherClicked;
            toolbar.Children.Add(btnOther);
            SetupDivider(otherDivider);
            toolbar.Children.Add(otherDivider);

            SetupToolbarButton(btnTestItems, "_Test Items", "btnChargeTestItem");
            btnTestItems.Activated += BtnTestItemClicked;
            toolbar.Children.Add(btnTestItems);
            SetupDivider(testItemsDivider);
            toolbar.Children.Add(testItemsDivider);

            btnTimer.UseWhiteIcon = true;
            btnTimer.HeightRequest = 36;
            btnTimer.WidthRequest = 36;
            btnTimer.VerticalOptions = LayoutOptions.CenterAndExpand;
            btnTimer.HorizontalOptions = LayoutOptions.CenterAndExpand;
            toolbar.Children.Add(btnTimer);
            SetupDivider(timerDivider);
            toolbar.Children.Add(timerDivider);

            bv_GI.VisiblePredicateString = "GinId != null and HasMobileGeneralInspectionModule";
            bv_GI.VerticalOptions = LayoutOptions.CenterAndExpand;
            bv_GI.HorizontalOptions = LayoutOptions.CenterAndExpand;
            bv_GI.Padding = new Thickness(0, 0, 4, 0);
            MIVATIXVectorButton inspectionButton = new MIVATIXVectorButton();
            inspectionButton.Source = "general_insp_white";
            inspectionButton.Pressed += RunGeneralInspection;
            inspectionButton.HeightRequest = 36;
            inspectionButton.WidthRequest = 36;
            bv_GI.Content = inspectionButton;
            toolbar.Children.Add(bv_GI);

            StackLayout rootStack = new StackLayout();
            rootStack.Children.Add(detailsContainer);
            rootStack.Children.Add(toolbar);

            this.Content = rootStack;
        }

        /// <summary>
        /// Centered, expanding options spread the buttons evenly across the toolbar.
        /// </summary>
        private static void SetupToolbarButton(MIVATIXSimpleButton button, string text, string controlName)
        {
            button.Text = text;
            button.ControlName = controlName;
            button.CornerRadius = 5f;
            button.HorizontalOptions = LayoutOptions.CenterAndExpand;
            button.VerticalOptions = LayoutOptions.CenterAndExpand;
            button.HeightRequest = 36;
            button.Padding = new Thickness(4, 0);
        }

        /// <summary>
        /// Makes a 1-wide white vertical separator inset by 3 at top and bottom.
        /// </summary>
        private static void SetupDivider(BoxView divider)
        {
            divider.WidthRequest = 1;
            divider.BackgroundColor = Color.White;
            divider.VerticalOptions = LayoutOptions.FillAndExpand;
            divider.Margin = new Thickness(0, 3, 0, 3);
        }
    }
}
