/*
 * Runs the cargo delivery job loop as a per-frame state machine. While idle, it counts time and
 * offers a randomly chosen job. Once a job is accepted, it spawns that job's group and guides the
 * driver first to the pick-up link and then to the drop-off location. The job ends on timeout, on
 * the trailer being dropped, or when all fires are out. Update drives most transitions through
 * JobState and missionStep, while PromptMission, AcceptMission, DeclineMission, pickupTrailer and
 * droppedTrailer are entry points called from other code. MissionComplete and MissionFailed only
 * set JobState to 6 or 7; Update later turns those into the ending tutorial and the return to
 * idle, and job totals are copied into the saved analytics data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Other code reaches the scene copy through the static Instance field, which Awake fills with the
/// first copy to wake.
/// </summary>
public class CargoMissionManager : MonoBehaviour
{
    // Public singleton access
    public static CargoMissionManager Instance;

    // Vars
    public List<CargoGroupHandler> FireGroups = new List<CargoGroupHandler>();
    /// <summary>
    /// True while the prompt window waits for AcceptMission or DeclineMission; while it is set, the
    /// idle prompt timer in Update stops counting.
    /// </summary>
    public bool IsMissionPrompted { get; set; }
    public bool IsInMission { get; set; }
    /// <summary>
    /// Seconds elapsed in the current job, compared each frame against MissionTotalTime, which is
    /// set on accept and grows on trailer pick-up.
    /// </summary>
    public float TimeInMission { get; set; }
    public float MissionTotalTime { get; set; }
    /// <summary>
    /// Accumulates only while idle, that is while JobState is below zero.
    /// </summary>
    public float TimeSinceLastMission { get; set; }
    /// <summary>
    /// Idle seconds since the last prompt or decision. A prompt fires at 45 s, or at 70 s after a
    /// decline; TempHidePrompt sets it to 70 so the prompt returns quickly.
    /// </summary>
    public float TimeSinceLastMissionPrompt { get; set; }
    public bool WasLastMissionDenied { get; set; }
    /// <summary>
    /// Group for the current job, taken from FireGroups by the prompted id in AcceptMission; Update
    /// and TargetCalculations assume it is set whenever IsInMission is true.
    /// </summary>
    public CargoGroupHandler ActiveFireGroup { get; set; }
    public int TotalJobsCompleted { get; set; }
    public int TotalJobsFailed { get; set; }
    /// <summary>
    /// While false, tutorial overlays appear at each step. It becomes true when a finished job
    /// returns to vehicle mode, and false again after two failures in a row.
    /// </summary>
    public bool HasCompletedTutorial { get; set; }
    public GameObject MissionTimeContainer;
    public UILabel MissionTimeRemainingLabel;
    public UISprite MissionTimeRemainingInner;

    public GameObject MissionArrowContainer;
    public Transform MissionArrowTransform;
    public UILabel MissionDistanceLabel;

    public GameObject MissionBriefContainer;
    public UILabel MissionBriefLabel;
    public UISprite MissionBriefIcon;

    public GameObject MissionPromptContainer;
    public UILabel MissionPromptLabel;
    public UISprite MissionPromptIcon;

    /// <summary>
    /// Overlays indexed 0 to 4 by ShowTutorial, one list for touch and one for controller input;
    /// both lists need an entry at every index used.
    /// </summary>
    public List<GameObject> TutorialsTouch = new List<GameObject>();
    public List<GameObject> TutorialsController = new List<GameObject>();


    /// <summary>
    /// Lets the very first prompt of the session appear after 10 s of idle instead of the normal
    /// interval.
    /// </summary>
    private bool HasHadInitialMissionPrompt;
    /// <summary>
    /// Seconds spent in the hitching state during the tutorial, used only for the get-out analytics
    /// event.
    /// </summary>
    private float AnalyticsGetOutTutorialTimer;
    private bool HasLoggedAnalyticsGetOut;

    // Private Vars
    private int JobState = -1;
    /// <summary>
    /// Ids of the last accepted and last prompted jobs, where -1 means none yet; PromptMission
    /// avoids repeating either.
    /// </summary>
    private int LastPlayedMissionId = -1;
    private int LastPromptedMissionId = -1;
    /// <summary>
    /// Consecutive failures; MissionComplete resets it to zero.
    /// </summary>
    private int MissionFailsInRow = 0;
    /* JobState
        0 = Prompt Mission
        1 = Accepted Mission
        2 = Get To Parking Spot
        3 = Attach Trailer
        4 = Water On
        5 = Get To Fire
        6 = Complete
        7 = Failed
    */
    public int missionStep = 0;
    [Header("EDITOR ONLY")]
    public bool forceMission = false;
    public int forceMissionID = 0;

    /// <summary>
    /// Keeps the first instance that wakes; later copies leave Instance unchanged.
    /// </summary>
    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    private void Start()
    {
        // Restores lifetime job totals from saved analytics so later increments continue from the
        // stored counts.
        TotalJobsCompleted = SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted;
        TotalJobsFailed = SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed;
    }

    private void Update()
    {
        // Nothing advances while not in game, including mission timers.
        if (ScreenManager.Instance.IsIngame() == false)
        {
            return;
        }
        // States 6 and 7 come from MissionComplete and MissionFailed. Here they become state 8
        // after the success or failure tutorial is shown. State 8, which the JobState comment does
        // not list, waits for vehicle mode before returning to idle (-1) and marking the tutorial
        // done.
        if(JobState == 6)
        {
            HideTutorials();
            if (!HasCompletedTutorial)
            {
                ShowTutorial(3);
            }
            JobState = 8;
        }
        else if (JobState == 7)
        {
            HideTutorials();
            if (!HasCompletedTutorial)
            {
                ShowTutorial(4);
            }
            JobState = 8;
        }
        if (JobState == 8 && GameManager.Instance.IsInVehicleMode)
        {
            HideTutorials();
            HasCompletedTutorial = true;
            JobState = -1;
        }
        if (IsInMission)
        {
            TimeInMission += Time.deltaTime;
            float RemainingTime = MissionTotalTime - TimeInMission;

            // Once remaining time reaches zero, the else branch fails the job with the timeout
            // reason, which MissionFailed recognises by its text.
            if (RemainingTime > 0f)
            {
                // Mission Time
                MissionTimeRemainingInner.rightAnchor.Set(1f - (TimeInMission / MissionTotalTime), 0f);
                // The right anchor was just set to the remaining fraction, for example 30 of 120
                // seconds elapsed gives 0.75; resetting the anchors redraws the bar at that width.
                MissionTimeRemainingInner.ResetAndUpdateAnchors();
                MissionTimeRemainingLabel.text = FormatTime(RemainingTime);

                // Mission Arrow
                float targetDistance = 0f;

                Vector3 targetNorth = Vector3.zero;
                // Only the z angle is written, so the arrow turns in the UI plane. The distance is
                // measured to the pick-up link while missionStep is 0 and to the drop-off
                // afterwards.
                TargetCalculations(out targetDistance, out targetNorth.z);
                MissionArrowTransform.localEulerAngles = targetNorth;
                // Distances of 1000 m or more drop the decimal, so 1234.56 shows as 1235m while
                // 42.37 shows as 42.4m.
                MissionDistanceLabel.text = (targetDistance >= 1000f ? targetDistance.ToString("F0") : targetDistance.ToString("F1")) + "m";

                // Putting out every fire ends the job at once, before any step guidance for this
                // frame.
                if (ActiveFireGroup.IsAllFiresExtinguished()) { MissionComplete(); }
                else
                {
                    //Different Tutorial Stages
                    //Mission Step 1
                    if (GameManager.Instance.IsInVehicleMode)
                    {
                        // Within 25 m of the target the job enters hitching state 3. The JobState
                        // guard makes the brief text, trailer button and radio line happen once on
                        // entry rather than every frame.
                        if (targetDistance <= 25f)
                        {
                            if (JobState != 3)
                            {
                                // missionStep 0 means the trailer is still at the pick-up, so the
                                // driver is told to park in front of it with the unlink button
                                // hidden. Otherwise the truck is at the drop-off, and the button
                                // is shown for detaching.
                                if(missionStep == 0)
                                {
                                    HideTutorials();
                                    VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
                                    MissionBriefLabel.text = "Park the truck in front of the trailer.";
                                    // Random.Range with int bounds excludes the upper bound, so
                                    // this yields 0 or 1, one for each radio clip.
                                    switch (UnityEngine.Random.Range(0, 2))
                                    {
                                        case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
                                        case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
                                    }
                                    JobState = 3;
                                }
                                else
                                {
                                    //Deattatch Trailer
                                    MissionBriefLabel.text = "Detach the trailer.";
                                    VehicleManager.Instance.UnlinkTrailerButton.SetActive(true);
                                    HideTutorials();
                                    switch (UnityEngine.Random.Range(0, 2))
                                    {
                                        case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
                                        case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_OnScene2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
                                    }
                                    JobState = 3;
                                }
                            }
                            else
                            {
                                //Tutorial
                                if(!HasCompletedTutorial && !HasLoggedAnalyticsGetOut)
                                {
                                    // After 60 s in vehicle mode the event is logged once with the
                                    // over-60s label, and the flag then stops further counting.
                                    AnalyticsGetOutTutorialTimer += Time.deltaTime;
                                    if (GameManager.Instance.IsInVehicleMode == false)
                                    {
                                        GoogleAnalytics.Instance.LogEvent("Get out tutorial", Mathf.RoundToInt(AnalyticsGetOutTutorialTimer).ToString() + "s");
                                    }
                                    else if(AnalyticsGetOutTutorialTimer >= 60f)
                                    {
                                        GoogleAnalytics.Instance.LogEvent("Get out tutorial", "> 60s");
                                        HasLoggedAnalyticsGetOut = true;
                                    }
                                }

                                if (missionStep == 0)
                                {
                                    // Calculate how correctly we are aligned
                                    float trailerAlignment = Mathf.Abs((Quaternion.Inverse(VehicleManager.Instance.GetActiveVehicle().linkTransform.rotation) * ActiveFireGroup.activeLink.rotation).y);
                                    // The alignment value is the y component of the rotation
                                    // between the truck's link and the trailer's link. For a pure
                                    // yaw difference θ it equals sin(θ/2), so below 0.25 means
                                    // within about 29 degrees. Attaching is offered only when that
                                    // holds and the truck is within 4 m.
                                    if (targetDistance <= 4f && trailerAlignment < 0.25f)
                                    {
                                        // Attach Trailer
                                        MissionBriefLabel.text = "Attach the trailer.";
                                        VehicleManager.Instance.UnlinkTrailerButton.SetActive(true);
                                        if (!HasCompletedTutorial)
                                        {
                                            ShowTutorial(1);
                                        }
                                    }
                                    else
                                    {
                                        // Tutorial - Align with platform
                                        HideTutorials();
                                        // This branch runs every frame while misaligned or too
                                        // far, so the brief and button are reset each frame until
                                        // the alignment check passes.
                                        VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
                                        MissionBriefLabel.text = "Park the truck in front of the trailer.";
                                    } 
                                }

                            }
                        }
                        else if((JobState == 3 && targetDistance >= 85f) || JobState != 3)
                        {
                            // Leaving state 3 needs 85 m, while entering it needs 25 m, so moving
                            // near the target does not flip between states. For example, at 50 m a
                            // truck already in state 3 stays there.
                            if(JobState != 2)
                            {
                                if (missionStep == 0)
                                {
                                    MissionBriefLabel.text = "Follow the GPS arrow to the pick-up point!";
                                }
                                else
                                {
                                    MissionBriefLabel.text = "Follow the GPS arrow to the drop-off point!";
                                }
                                VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
                                HideTutorials();
                                JobState = 2;
                            }
                        }
                    }
                    else
                    {
                        // Water Control
                        if (GameManager.Instance.Player.IsHoseActive == false)
                        {
                            // Outside vehicle mode the step follows the hose: state 4 asks for
                            // water (with tutorial 2) while the hose is off, and state 5 applies
                            // once it is on. Each state is entered once per change.
                            if(JobState != 4)
                            {
                                MissionBriefLabel.text = "Aim your hose at a fire and turn the water on!";
                                HideTutorials();
                                if (!HasCompletedTutorial)
                                {
                                    ShowTutorial(2);
                                }
                                JobState = 4;
                            }
                        }
                        else
                        {
                            if (JobState != 5)
                            {
                                MissionBriefLabel.text = "Put out all the fires!";
                                HideTutorials();
                                JobState = 5;
                            }
                        }
                    }
                }
            }
            else { MissionFailed("You ran out of time!"); }
        }
        else
        {
            // Time since last mission
            if (JobState < 0)
            {
                // A pending prompt sets JobState to 0, which stops these idle timers until the
                // prompt is accepted or declined.
                TimeSinceLastMission += Time.deltaTime;

                // Prompt Mission window
                if (IsMissionPrompted == false)
                {
                    TimeSinceLastMissionPrompt += Time.deltaTime;

                    // Small safety to ensure you can actually read the window, see it and read it.
                    if (GameManager.Instance.TimeSincePaused >= 5f)
                    {
                        // The normal interval is 45 s, stretched to 70 s after a decline, and the
                        // first prompt comes after only 10 s. In every case at least 5 s must have
                        // passed since the last pause.
                        if (TimeSinceLastMissionPrompt >= (WasLastMissionDenied ? 70f : 45f) ||
                            (HasHadInitialMissionPrompt == false && TimeSinceLastMissionPrompt >= 10f))
                        {
                            PromptMission();
                            HasHadInitialMissionPrompt = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows only the overlay for the active input scheme and does not hide the others; callers
    /// call HideTutorials first where that matters.
    /// </summary>
    public void ShowTutorial(int Id)
    {
        if (InputManager.Instance.IsControllerActive)
        {

            TutorialsController[Id].SetActive(true);
        }
        else
        {
            TutorialsTouch[Id].SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates every overlay in both lists, whichever input scheme is active.
    /// </summary>
    public void HideTutorials()
    {
        for (int i = 0; i < TutorialsTouch.Count; i++)
        {
            TutorialsTouch[i].SetActive(false);
        }

        for (int i = 0; i < TutorialsController.Count; i++)
        {
            TutorialsController[i].SetActive(false);
        }

    }

    /// <summary>
    /// Works in the XZ ground plane: the Vector2 difference is stored into a Vector3, so its y
    /// holds the z offset. The Atan2 heading is offset by camera yaw minus 90, so a target due +Z
    /// with camera yaw 90 gives 90 + 0 = 90 degrees. The distance is the full 3D distance,
    /// including height.
    /// </summary>
    private void TargetCalculations(out float TargetDistance, out float TargetDirection)
    {
        Transform vehicleTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
        Vector3 vehiclePosition = vehicleTransform.position;
        Vector3 targetPosition;
        if(missionStep == 0)
        {
            targetPosition = ActiveFireGroup.activeLink.position;
        }
        else
        {
            targetPosition = ActiveFireGroup.targetLocation.transform.position;
        }

        Vector3 directionVector = new Vector2(targetPosition.x, targetPosition.z) - new Vector2(vehiclePosition.x, vehiclePosition.z);
        TargetDirection = Mathf.Atan2(directionVector.y, directionVector.x) * Mathf.Rad2Deg + (CameraManager.Instance.MainCamera.transform.localEulerAngles.y - 90f);
        TargetDistance = Vector3.Distance(vehiclePosition, targetPosition);
    }
    /// <summary>
    /// Sets the prompt timer to 70 so that the next idle Update re-prompts at once, once 5 s have
    /// passed since a pause. WasLastMissionDenied is not changed, so this is not treated as a
    /// decline.
    /// </summary>
    public void TempHidePrompt()
    {
        if (IsMissionPrompted)
        {
            IsMissionPrompted = false;
            MissionPromptContainer.SetActive(false);
            JobState = -1;
            HideTutorials();
            TimeSinceLastMissionPrompt = 70;
        }
    }
    public void PromptMission()
    {
        IsMissionPrompted = true;


        // Prev starts equal to LastPromptedMissionId, so the loop always draws at least once. It
        // repeats until the id differs from both the previous prompt and the last played job, so
        // FireGroups must hold an id outside those two.
        int Prev = LastPromptedMissionId;
        while (LastPlayedMissionId == LastPromptedMissionId || Prev == LastPromptedMissionId)
        {
            LastPromptedMissionId = Random.Range(0, FireGroups.Count);
        }
        

        MissionPromptContainer.SetActive(true);
        // Ids 0 to 6 have fixed route text; any other id gets the generic label.
        switch(LastPromptedMissionId)
        {
            case 0: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Kesslington Lane To Holsten Apartment Complex."; break;
            case 1: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Holsten Apartment Complex To Downtown Bay."; break;
            case 2: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Catsburg Close To Kesslington Lane."; break;
            case 3: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Wellington Way To Catsburg Close."; break;
            case 4: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Moffat Street To Kesslington Lane."; break;
            case 5: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Raffles Road To Wellington Way."; break;
            case 6: MissionPromptLabel.text = "[FFAA11]DELIVERY AVAILABLE:[-] Transport Cargo From Raffles Road To Kesslington Lane."; break;
            default: MissionPromptLabel.text = "Local Delievery Ready For Pick-up"; break;
        }
        MissionPromptIcon.spriteName = "fire_1f525";

        GoogleAnalytics.Instance.LogEvent("Job Prompted", "Job ID: " + LastPromptedMissionId.ToString());

        if (!HasCompletedTutorial)
        {
            ShowTutorial(0);
        }

        //Radio Chatter
        int randValue = UnityEngine.Random.Range(0, 4);
        // State 0 marks a pending prompt; being non-negative, it pauses the idle timers until
        // accept sets 1 or decline sets -1.
        JobState = 0;
        switch (randValue)
        {
            case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
            case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
            case 2: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob3, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
            case 3: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_PromptJob4, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
        }

        // The job HUD stays hidden while only a prompt is showing.
        SetMissionUIActive(false);
    }

    /// <summary>
    /// Must follow PromptMission, since it indexes FireGroups with the prompted id and spawns that
    /// group's fires.
    /// </summary>
    public void AcceptMission()
    {
        MissionPromptContainer.SetActive(false);
        IsMissionPrompted = false;
        IsInMission = true;
        WasLastMissionDenied = false;
        TimeSinceLastMissionPrompt = 0f;
        TimeInMission = 0f;
        HideTutorials();

        // Setup Vars
        ActiveFireGroup = FireGroups[LastPromptedMissionId];
        ActiveFireGroup.SpawnFires();
        Debug.Log("Job Accepted ID: " + LastPromptedMissionId);
        GoogleAnalytics.Instance.LogEvent("Job Accepted", "Job ID: " + LastPromptedMissionId.ToString());
        //Radio Chatter
        int randValue = UnityEngine.Random.Range(0, 2);
        // Recorded so the next PromptMission will not offer this job again straight away.
        LastPlayedMissionId = LastPromptedMissionId;

        JobState = 1;
        // missionStep 0 points the arrow and distance at the pick-up link.
        missionStep = 0;
        switch (randValue)
        {
            case 0: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob1, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
            case 1: SoundManager.Instance.PlaySound(SoundManager.SoundList.Radio_AcceptJob2, VehicleManager.Instance.GetActiveVehicle().Container.transform.position); break;
        }

        // Setup GPS Arrow
        float targetDistance = 0f;

        Vector3 targetNorth = Vector3.zero;
        TargetCalculations(out targetDistance, out targetNorth.z);

        MissionArrowTransform.localEulerAngles = targetNorth;
        // The initial time budget uses this distance. Mathf.Lerp clamps its factor to 0..1, so the
        // base is 60 s rising to 120 s at 2000 m or more, plus 10 s per cargo item. For example,
        // 1000 m with three items gives 90 + 30 = 120 s.
        MissionDistanceLabel.text = (targetDistance >= 1000f ? targetDistance.ToString("F0") : targetDistance.ToString("F1")) + "m";

        // Set Total Time
        MissionTotalTime = Mathf.Lerp(60f, 120f, targetDistance / 2000f) + (ActiveFireGroup.Cargo.Count * 10f);
        // Show UI
        SetMissionUIActive(true);
    }

    /// <summary>
    /// Marks the decline so the next prompt waits 70 s instead of 45 s, and returns to idle with
    /// the job HUD hidden.
    /// </summary>
    public void DeclineMission()
    {
        MissionPromptContainer.SetActive(false);
        IsMissionPrompted = false;
        HideTutorials();
        WasLastMissionDenied = true;
        GoogleAnalytics.Instance.LogEvent("Job Declined", "Job ID: " + LastPromptedMissionId.ToString());

        JobState = -1;

        // Finalize
        IsInMission = false;
        TimeSinceLastMissionPrompt = 0f;
        SetMissionUIActive(false);
    }

    /// <summary>
    /// Silent skips the on-screen message and the failure analytics event, but the fail streak,
    /// saved totals, trailer handling and cleanup still run.
    /// </summary>
    public void MissionFailed(string Reason, bool Silent = false)
    {
        if (Silent == false)
        {
            IngameMessageManager.Instance.ShowMessage("Job Failed!\n" + Reason, 5f);
        }

        // Counter resets on a completed job. Two fails in a row turn the tutorial back on.
        MissionFailsInRow += 1;
        if(MissionFailsInRow >= 2)
        {
            GoogleAnalytics.Instance.LogEvent("Mission Fails In Row", MissionFailsInRow.ToString() + " Fails in a row");
            HasCompletedTutorial = false;
        }

        if (Silent == false)
        {
            // Reported as the trailer not being broken, and as false when the vehicle has no
            // trailer control.
            bool attatched = false;
            if(VehicleManager.Instance.GetActiveVehicle().TrailerControl != null)
            {
                attatched = !VehicleManager.Instance.GetActiveVehicle().TrailerControl.IsTrailerBroken;
            }
            // Only the timeout reason gets the attachment suffix, which is why the unlink check
            // below uses StartsWith rather than an exact match.
            if(Reason == "You ran out of time!")
            {
                Reason = Reason + " Trailer Attached [" + attatched + "]";
            }
            GoogleAnalytics.Instance.LogEvent("Job Failed", "Job ID: " + LastPromptedMissionId.ToString(), Reason);
        }
        TotalJobsFailed += 1;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsFailed = TotalJobsFailed;
        // Saves only the analytics data so the new failure total persists.
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        //Detatch Trailer
        if(Reason.StartsWith("You ran out of time!"))
        {
            // Only a timeout unlinks the trailer; a detached trailer is already off.
            VehicleManager.Instance.UnlinkTrailer(false);
        }
        // A very high drag keeps the trailer container from drifting once the job ends;
        // pickupTrailer lowers it to 2 for towing.
        VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 500;
        // Update shows the failure tutorial for state 7, then waits for vehicle mode.
        JobState = 7;
        // 3 is past both the pick-up step (0) and the towing step (1), so missionFlipVehicle no
        // longer treats the truck as towing.
        missionStep = 3;

        

        Cleanup();
        VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
    }



    /// <summary>
    /// Reached from Update when all fires are out, or from droppedTrailer within 40 m of the
    /// target. It resets the fail streak and saves the completed count.
    /// </summary>
    public void MissionComplete()
    {
        VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);
        GoogleAnalytics.Instance.LogEvent("Job Complete", "Job ID: " + LastPromptedMissionId.ToString());
        TotalJobsCompleted += 1;
        MissionFailsInRow = 0;
        SaveDataManager.Instance.PlayerAnalytics.TotalJobsCompleted = TotalJobsCompleted;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 500;
        JobState = 6;
        missionStep = 3;
        Cleanup();
        IngameMessageManager.Instance.ShowMessage("Job Completed!\nTrailer Successfully Delivered!", 5f);
    }

    /// <summary>
    /// While towing (missionStep 1), it first calls the car script's joint-break handler with zero
    /// force, then flips and repairs the vehicle.
    /// </summary>
    public void missionFlipVehicle()
    {
        if(missionStep == 1)
        {
            VehicleManager.Instance.GetActiveVehicle().CarScript.OnJointBreak(0f);
        }
        VehicleManager.Instance.FlipVehicle();
        VehicleManager.Instance.RepairVehicle();
    }

    /// <summary>
    /// Despawns fires for every group, not only the active one, and destroys the active beacon if
    /// present; ActiveFireGroup stays assigned.
    /// </summary>
    public void Cleanup()
    {
        if(ActiveFireGroup != null && ActiveFireGroup.activeBeacon != null)
        {
            Destroy(ActiveFireGroup.activeBeacon);
        }
        IsInMission = false;
        SetMissionUIActive(false);
        for (int i = 0; i < FireGroups.Count; i++)
        {
            FireGroups[i].DespawnFires();
        }
        HideTutorials();
    }

    /// <summary>
    /// Toggles the timer, arrow and brief panels together; the prompt window is handled separately.
    /// </summary>
    private void SetMissionUIActive(bool WantActive)
    {
        MissionTimeContainer.SetActive(WantActive);
        MissionArrowContainer.SetActive(WantActive);
        MissionBriefContainer.SetActive(WantActive);
    }

    /// <summary>
    /// Pads minutes and seconds to two digits: 125.7 gives 2 and 5, shown as "02:05". Minutes are
    /// not capped, so 6000 s gives "100:00".
    /// </summary>
    private string FormatTime(float InTime)
    {
        string minsStr = Mathf.FloorToInt(InTime / 60f).ToString();
        string secsStr = Mathf.FloorToInt(InTime % 60f).ToString();
        while (minsStr.Length < 2) { minsStr = "0" + minsStr; }
        while (secsStr.Length < 2) { secsStr = "0" + secsStr; }
        return minsStr + ":" + secsStr;
    }

    /// <summary>
    /// Returns false and changes nothing when the group reports that no placeholder was despawned.
    /// </summary>
    public bool pickupTrailer()
    {
        //Despawn the trailer placeholder on the platform.
        if (ActiveFireGroup.DespawnPlaceholder())
        {
            // The trailer becomes a physics body with low drag so the truck can tow it.
            VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().isKinematic = false;
            VehicleManager.Instance.GetActiveVehicle().TrailerContainer.GetComponent<Rigidbody>().drag = 2f;
            ActiveFireGroup.CleanupTrailerItems();
            VehicleManager.Instance.UnlinkTrailerButton.SetActive(false);

            //Determine next mission step
            missionStep += 1;

            //Recalculate Mission Time
            float targetDistance = 0f;
            Vector3 targetNorth = Vector3.zero;
            // Because missionStep has just advanced, this now measures to the drop-off location.
            // The extra time is Lerp(30, 120, d / 2000), so 500 m adds 30 + 90 × 0.25 = 52.5 s.
            TargetCalculations(out targetDistance, out targetNorth.z);
            MissionDistanceLabel.text = (targetDistance >= 1000f ? targetDistance.ToString("F0") : targetDistance.ToString("F1")) + "m";
            MissionTotalTime += Mathf.Lerp(30f, 120f, targetDistance / 2000f);
            return true;
        }
        return false;
    }

    public void droppedTrailer()
    {
        // Does nothing once time is up, leaving the timeout to Update.
        if (MissionTotalTime - TimeInMission <= 0f)
        { 
            return; 
        }
        // This should only be called in missionStep = 1, dropped trailer at the second location.
        float targetDistance = 0f;

        Vector3 targetNorth = Vector3.zero;
        TargetCalculations(out targetDistance, out targetNorth.z);

        // Within 40 m of the current target counts as delivered, and further away fails with the
        // detach reason; the target is the drop-off once missionStep is 1.
        if (targetDistance <= 40f)
        {
            MissionComplete();
        }
        else
        {
            Debug.LogError("Mission Failed!");
            MissionFailed("The trailer was detached!");
        }
    }
}
