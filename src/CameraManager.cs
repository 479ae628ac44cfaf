/*
 * Drives the main Unity camera through menu, cutscene, driving and walking modes, and places it
 * each frame according to the mode and a stored angle index from 0 to 4. SetCameraMode resets the
 * near clip plane and field of view and pauses or resumes the menu music. SetCameraAngle then
 * applies per-angle near plane and FOV halving, seeds the smoothed distance and height values, and
 * saves the index to PlayerPrefs. While driving, FixedUpdate follows the rigidbody given to
 * SetFollowTarget through UpdateIngameCam, which turns the target's horizontal motion (or an
 * injected override velocity) into a heading and places the camera relative to it. While walking,
 * LateUpdate copies the player's camera pose; Update toggles the underwater overlay, logs a
 * per-minute angle stat and expires manual orbit input.
 */
using System.Collections;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first instance that wakes; later instances leave it unchanged.
    /// </summary>
    public static CameraManager Instance;

    public Camera MainCamera;
    public GameObject UnderwaterUIOverlay;
    /// <summary>
    /// Index read by the switch statements: 0 full view, 1 first person, 2 side, 3 far, 4 cinematic
    /// chase, as named by the messages in SetCameraAngle. SetCameraAngle turns out-of-range values
    /// into 0.
    /// </summary>
    public int CameraAngle;
    /// <summary>
    /// Heading in degrees about world Y, taken from the smoothed horizontal velocity. It keeps its
    /// last value while the target moves slower than 1 unit per second, so a stopped vehicle does
    /// not swing the camera.
    /// </summary>
    private float LastTargetAngle;
    private bool UnderwaterEffectActive;
    /// <summary>
    /// Remembers the halving mode so SetCameraFOV can reapply it to a new full FOV.
    /// </summary>
    private bool IsHalfFOVMode;

    private Rigidbody ActiveFollowTarget;

    public Transform SkyboxTransform;

    public WaterDetectionHandler MainCameraWaterDetectionHandler
    {
        get;
        set;
    }

    public enum CameraMode
    {
        Menu,
        Cutscene,
        IngameDriving,
        IngameWalking
    }

    public CameraMode CurrentCameraMode
    {
        get;
        set;
    }

    void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
        // MainCamera must be assigned and carry a WaterDetectionHandler, because Update reads it
        // every in-game frame.
        MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
        SetCameraMode(CameraMode.Menu);

    }

    void Start()
    {
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1f, 1f, true);
        }

        // The saved angle only replaces the inspector value when a key exists, and it is not
        // range-checked here.
        if (PlayerPrefs.HasKey("CameraAngle"))
        {
            CameraAngle = PlayerPrefs.GetInt("CameraAngle");
        }
    }

    public void SetCameraFarViewDistance(float WantedDistance)
    {
        MainCamera.farClipPlane = WantedDistance;
    }

    public void SetSkyboxScale(Vector3 WantedScale)
    {
        SkyboxTransform.localScale = WantedScale;
    }

    /// <summary>
    /// Full requested FOV; UpdateFOV measures its offset from the 60 baseline.
    /// </summary>
    private float ActiveFOVFull = 60f;

    /// <summary>
    /// The raw Amount is applied and then immediately recomputed by UpdateFOV in the current
    /// halving mode, so that mode decides the final value.
    /// </summary>
    public void SetCameraFOV(float Amount)
    {
        ActiveFOVFull = Amount;
        MainCamera.fieldOfView = Amount;
        UpdateFOV(IsHalfFOVMode);
    }

    public void UpdateFOV(bool UseHalfed)
    {
        float ZoomDistance = ActiveFOVFull - 60f;
        IsHalfFOVMode = UseHalfed;

        // Only the part away from 60 is halved. For example, a full FOV of 80 in half mode gives
        // 60 + 20 × 0.5 = 70, and a full FOV of 40 gives 50.
        MainCamera.fieldOfView = 60f + (ZoomDistance * (UseHalfed ? .5f : 1f));
    }

    public void SetCameraMode(CameraMode RequestedMode)
    {
        CurrentCameraMode = RequestedMode;
        MainCamera.nearClipPlane = 0.1f;
        // Clearing half mode first means SetCameraFOV(60) below ends at plain 60.
        UpdateFOV(false);
        SetCameraFOV(60);

        // Cutscene has no case, so the menu music keeps whatever paused state it had.
        switch (RequestedMode)
        {
            case CameraMode.Menu:
                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            case CameraMode.IngameDriving:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
            case CameraMode.IngameWalking:
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                break;
        }
    }

    /// <summary>
    /// Seconds without manual input before the manual yaw offset is dropped.
    /// </summary>
    public float WaitTimeForAutoControl = 5f;
    /// <summary>
    /// The zoom and height offsets survive the timeout; only a reset with UserControlled set clears
    /// them.
    /// </summary>
    public float ManualZoomChange;
    public float ManualHeightChange;
    /// <summary>
    /// Yaw offset in degrees, added to the heading only while ManualControlTimer is positive.
    /// </summary>
    private float ManualAngleChange;
    private float ManualControlTimer;

    /// <summary>
    /// In-game seconds since the last stat event. NextCameraAngle zeroes it, so each angle change
    /// restarts the minute.
    /// </summary>
    private float TimeSinceLastCameraAnalyticsLog;

    void Update()
    {
        // Outside the game screens, the analytics, underwater toggle and manual-control countdown
        // all pause.
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        TimeSinceLastCameraAnalyticsLog += Time.deltaTime;

        // Sends one event per 60 in-game seconds, labelled by whether the angle was changed this
        // session and by the current angle index.
        if(TimeSinceLastCameraAnalyticsLog >= 60)
        {
            TimeSinceLastCameraAnalyticsLog = 0;

            if(HasCameraAngleBeenChangedThisSession)
            {
                GoogleAnalytics.Instance.LogEvent("Camera Stats", "Time in mode (Changed this session)", "Camera angle " + CameraAngle, 1);
            }
            else
            {
                GoogleAnalytics.Instance.LogEvent("Camera Stats", "Time in mode (Unchanged this session)", "Camera angle " + CameraAngle, 1);
            }
        }

        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                {
                    switch(CameraAngle)
                    {
                        // The first-person position snaps to the vehicle's first-person transform,
                        // while the rotation eases toward it by 8 × deltaTime per call, about 0.13
                        // at 60 fps.
                        case 1:
                            {
                                MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
                                MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 8f * Time.deltaTime);
                                break;
                            }
                    }
                    break;
                }
        }

        // SetUnderwaterEffects only touches the overlay when the state flips, so it can be called
        // every frame.
        if(MainCameraWaterDetectionHandler.IsInWater)
        {
            SetUnderwaterEffects(true);
        }
        else
        {
            SetUnderwaterEffects(false);
        }

        if (ManualControlTimer > 0)
        {
            // Unscaled time lets the countdown run regardless of Time.timeScale.
            ManualControlTimer -= Time.unscaledDeltaTime;

            if (ManualControlTimer <= 0)
            {
                // The timeout passes no argument, so only the yaw offset and timer clear; zoom and
                // height stay.
                ResetManualCameraMovement();
            }
        }
    }

    void FixedUpdate()
    {
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                {
                    switch (CameraAngle)
                    {
                        // Angles 0, 2 and 3 aim 1.5 units above the body with LerpValue 1, which
                        // makes the rotation land fully on the look-at each step.
                        case 0:
                            {
                               UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0f));
                                break;
                            }
                        case 1:
                            {
                                MainCamera.transform.position = VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.position;
                                MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, VehicleManager.Instance.GetActiveVehicle().Camera1stPersonTransform.rotation, 8f * Time.deltaTime);
                                break;
                            }
                        case 2:
                        case 3:
                            {
                                UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0f));
                                break;
                            }
                        case 4:
                            {
                                // Angle 4 passes deltaTime (the fixed step inside FixedUpdate) as
                                // LerpValue. This shrinks both the position blend and the rotation
                                // blend, so the camera trails the vehicle.
                                UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, Vector3.zero, Time.deltaTime);
                                break;
                            }
                    }

                    break;
                }
        }
    }

    public void MoveAngleDelta(float Delta)
    {
        // Subtracting means a positive delta turns the heading negative. For example, Delta 0.01
        // with deltaTime 0.02 gives 0.01 × 2850 × 0.02 = 0.57 degrees; each call restarts the
        // timeout.
        ManualAngleChange -= (Delta * 2850) * Time.deltaTime;
        ManualControlTimer = WaitTimeForAutoControl;
    }

    public void MoveZoomDelta(float Delta)
    {
        // The clamp keeps the zoom between -2 and 20 units added to the follow distance, so a base
        // of 12 ranges from 10 to 32.
        ManualZoomChange += (Delta * 170) * Time.deltaTime;
        ManualZoomChange = Mathf.Clamp(ManualZoomChange, -2, 20);

        ManualControlTimer = WaitTimeForAutoControl;
    }

    public void MoveHeightDelta(float Delta)
    {
        // The height offset is clamped to -2..5 units and added to the per-angle height
        // adjustment.
        ManualHeightChange -= (Delta * 180) * Time.deltaTime;
        ManualHeightChange = Mathf.Clamp(ManualHeightChange, -2, 5);

        ManualControlTimer = WaitTimeForAutoControl;
    }

    /// <summary>
    /// With UserControlled true, zoom and height are cleared as well as yaw and the timer.
    /// </summary>
    public void ResetManualCameraMovement(bool UserControlled = false)
    {
        ManualControlTimer = 0;
        ManualAngleChange = 0;

        if(UserControlled)
        {
            ManualZoomChange = 0;
            ManualHeightChange = 0f;
        }
    }
    
    void LateUpdate()
    {
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameWalking:
                {
                    // LateUpdate runs after every Update in the frame, so the player's pose for
                    // this frame is already final when copied.
                    MainCamera.transform.position = GameManager.Instance.Player.GetCameraPosition();
                    MainCamera.transform.rotation = GameManager.Instance.Player.GetCameraRotation();
                    break;
                }
        
        }
    }

    public void SetUnderwaterEffects(bool Active)
    {
        // The guard makes SetActive run only on an actual change.
        if(UnderwaterEffectActive != Active)
        {
            UnderwaterUIOverlay.SetActive(Active);
            UnderwaterEffectActive = Active;
        }
    }

    public void SeamlessTeleport(Vector3 Movement)
    {
        // Shifting LastPosition along with the camera stops the next velocity calculation from
        // seeing the jump as motion.
        LastPosition += Movement;
        MainCamera.transform.position += Movement;

        // UpdateIngameCam skips whole calls while the target is still 50 or more units from
        // LastPosition.
        HasBeenTeleported = true;
    }

    private Vector3 LastPosition = Vector3.zero;
    private Vector3 LastVelocity = Vector3.zero;


    private bool HasBeenTeleported;

    /// <summary>
    /// Vertical look offset kept between -1 and 0.3. It raises the camera by 3 × value units and
    /// pitches it down by 10 × value degrees.
    /// </summary>
    private float LookChangePercent;

    public void SetInitialCamera(Transform VehicleTransform)
    {
        // The vehicle's forward direction acts as the velocity, so the first heading matches the
        // vehicle's facing.
        EnableOverrideVelocity(VehicleTransform.forward, false);
        StartCoroutine(WaitToDisableVelocityOverride());
        // ActiveFollowTarget must already be set, or this call logs an error and does nothing.
        // DoLerp false snaps the camera straight to its resting pose.
        UpdateIngameCam(MainCamera.transform, ActiveFollowTarget, new Vector3(0, 1.5f, 0f), 1, false);
    }

    private IEnumerator WaitToDisableVelocityOverride()
    {
        // Waits one frame first, so the override lasts one frame plus two seconds.
        yield return null;
        yield return new WaitForSeconds(2);
        DisableOverrideVelocity();
    }

    private Vector3 VelocityOverride;
    private bool UseVelocityOverride;
    /// <summary>
    /// Records whether the current override came from a tire skid, so skid-triggered disables clear
    /// only skid overrides.
    /// </summary>
    private bool VeloFromTireSkid;

    public void EnableOverrideVelocity(Vector3 WantedVelocity, bool TireSkid = false)
    {
        UseVelocityOverride = true;
        VelocityOverride = WantedVelocity;
        VeloFromTireSkid = TireSkid;
    }

    public void DisableOverrideVelocity(bool TireSkid = false)
    {
        // Callers with TireSkid false always clear the override; a skid caller clears it only when
        // the active override was a skid one.
        if (!TireSkid || VeloFromTireSkid)
        {
            UseVelocityOverride = false;
        }
    }

    private float LastWantedHeightAdjustment;
    /// <summary>
    /// Smoothed follow distance carried between calls and seeded by SetCameraAngle.
    /// </summary>
    private float LastFPDistance;

    /// <summary>
    /// Each call derives a horizontal velocity, updates the heading, picks a height and distance by
    /// angle, places the camera, then aims it at the target with a slope-based pitch adjustment.
    /// DoLerp false snaps position, heading and rotation. The call needs an active vehicle from
    /// VehicleManager.
    /// </summary>
    public void UpdateIngameCam(Transform self, Rigidbody target, Vector3 targetOffset, float LerpValue = 1f, bool DoLerp = true)
    {
        if (target == null)
        {
            Debug.LogError("CAM TARGET NULL");
            return;
        }

        Vector3 Velo = Vector3.zero;

        VehicleData Veh = VehicleManager.Instance.GetActiveVehicle();

        if (!UseVelocityOverride)
        {
            // Displacement of the offset target point since the previous call, divided by unscaled
            // frame time; LastPosition still holds the previous value at this point.
            Velo = (target.position + targetOffset - LastPosition) / Time.unscaledDeltaTime;
        }
        else
        {
            // The override is treated as a per-frame displacement. A unit forward vector over 0.02
            // s gives a speed of 50, which passes the > 1 test below.
            Velo = VelocityOverride / Time.unscaledDeltaTime;
        }

        if (HasBeenTeleported)
        {
            // While this condition holds, the whole update is skipped and LastPosition is not
            // refreshed. Once the target is within 50 units, the flag clears and normal following
            // resumes.
            if(Vector3.Distance(target.position, LastPosition) >= 50)
            {
                return;
            }
            else
            {
                HasBeenTeleported = false;
            }
        }

        LastPosition = target.position + targetOffset;

        // Zeroing y makes both the heading and the speed threshold depend only on horizontal
        // motion.
        Velo.y = 0;

        if(Velo.magnitude > 1)
        {
            LastVelocity = DoLerp ? Vector3.Lerp(LastVelocity, Velo, (UseVelocityOverride ? 25 : 5) * Time.unscaledDeltaTime) : Velo;
            // Atan2(x, z) measures degrees from +Z toward +X, so motion along +X gives 90.
            LastTargetAngle = Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg;
        }
        
        bool HasTrailer = false;

        // A trailer counts only when it exists, its container is active and it is not broken.
        if(Veh.TrailerControl != null && Veh.TrailerContainer.activeSelf)
        {
            HasTrailer = !Veh.TrailerControl.IsTrailerBroken;
        }

        float ActualPositionY = target.position.y + targetOffset.y;
        float WantedHeightAdjustment = 0f;

        switch (CameraAngle)
        {
            case 0:
                {
                    // Vehicle ids 0 to 3 get 5; any other id keeps 0 before the trailer doubling.
                    switch (VehicleManager.Instance.ActiveVehicleId)
                    {
                        case 0:
                            WantedHeightAdjustment = 5f;
                            break;
                        case 1:
                            WantedHeightAdjustment = 5f;
                            break;
                        case 2:
                            WantedHeightAdjustment = 5f;
                            break;
                        case 3:
                            WantedHeightAdjustment = 5f;
                            break;
                    }

                    if (HasTrailer)
                    {
                        WantedHeightAdjustment = WantedHeightAdjustment * 2;
                    }
                    break;
                }
            case 2:
                {
                    WantedHeightAdjustment = 6.5f;
                    break;
                }
            case 3:
            case 4:
                {
                    WantedHeightAdjustment = 9f;
                    break;
                }
        }

        WantedHeightAdjustment += ManualHeightChange;

        if (CameraAngle == 0)
        {
            // Angle 0 eases its height from the previous call's value by a factor of deltaTime,
            // giving a slow rise when the trailer doubles it to 10.
            WantedHeightAdjustment = DoLerp ? Mathf.Lerp(LastWantedHeightAdjustment, WantedHeightAdjustment, Time.deltaTime) : WantedHeightAdjustment;
        }

        LastWantedHeightAdjustment = WantedHeightAdjustment;

        ActualPositionY += WantedHeightAdjustment;

        float wantedYAngle = self.eulerAngles.y;

        // The manual yaw offset joins the heading only while the timeout runs. The blend factor is
        // 3 × unscaled frame time, about 0.05 at 60 fps.
        wantedYAngle = DoLerp ? Mathf.LerpAngle(wantedYAngle, LastTargetAngle + (ManualControlTimer > 0f ? ManualAngleChange : 0f), 3f * Time.unscaledDeltaTime) : LastTargetAngle;

        Quaternion curRot = Quaternion.Euler(0, wantedYAngle, 0);

        Vector3 wantedPosition = target.position;

        // The default of 20 applies only to vehicle ids outside 0 to 3.
        float WantedDistanceFromVehicle = 20f;

        switch (VehicleManager.Instance.ActiveVehicleId)
        {
            case 0:
                WantedDistanceFromVehicle = HasTrailer ? 25f : 12f;
                break;
            case 1:
                WantedDistanceFromVehicle = HasTrailer ? 25f : 12f;
                break;
            case 2:
                WantedDistanceFromVehicle = HasTrailer ? 25f : 12f;
                break;
            case 3:
                WantedDistanceFromVehicle = HasTrailer ? 25f : 12f;
                break;
        }

        WantedDistanceFromVehicle += ManualZoomChange;

        if (CameraAngle == 0)
        {
            // This easing ignores DoLerp. For example, with a last distance of 9, a target of 12
            // and deltaTime 0.02, the result is 9 + 3 × 0.02 = 9.06.
            WantedDistanceFromVehicle = Mathf.Lerp(LastFPDistance, WantedDistanceFromVehicle, Time.deltaTime);
        }

        LastFPDistance = WantedDistanceFromVehicle;

        switch (CameraAngle)
        {
            case 0:
                {
                    // curRot × forward points along the heading, so subtracting it places the
                    // camera the chosen distance behind the direction of travel.
                    wantedPosition = wantedPosition - (curRot * (Vector3.forward * WantedDistanceFromVehicle));
                    break;
                }
            case 1:
                {
                    break;
                }
            case 2:
                {
                    Transform camTrans = Veh.Camera3rdPersonTransform;
                    // Side view uses the vehicle's third-person transform axes, 4.5 units to its
                    // left and 6.5 behind, and ignores the heading and zoom.
                    wantedPosition = wantedPosition + (-camTrans.right * 4.5f) + (-camTrans.forward * 6.5f);
                    break;
                }
            case 3:
            case 4:
                {
                    // A fixed 15 units behind the heading; the distance and zoom computed above
                    // are not used here.
                    wantedPosition = wantedPosition - (curRot * (Vector3.forward * 15));
                    break;
                }
        }

        wantedPosition.y = ActualPositionY;
        // With LookChangePercent between -1 and 0.3, this lifts the camera by up to 0.9 units or
        // drops it by up to 3.
        wantedPosition.y += (LookChangePercent * 3);

        // The blend factor is LerpValue × smoothDeltaTime × 30, about 0.5 per call with LerpValue
        // 1 at 60 fps.
        self.position = DoLerp ? Vector3.Lerp(self.position, wantedPosition, LerpValue * Time.smoothDeltaTime * 30) : wantedPosition;

        // Aims at a point 1.5 units above the offset target, or 0.75 for the side view.
        Quaternion FinalRot = Quaternion.LookRotation((target.position + targetOffset + Vector3.up * (CameraAngle == 2 ? .75f : 1.5f)) - self.position);

        float VehicleXAngle = target.rotation.eulerAngles.x;

        // Absolute heading difference from 0 to 180; values up to 90 mean the camera faces roughly
        // the same way as the vehicle.
        float CamAngleToVehicleAngleDelta = Mathf.Abs(Mathf.DeltaAngle(target.rotation.eulerAngles.y, wantedYAngle));

        float IncreaseLookChangeSpeed = 2 * Time.unscaledDeltaTime;
        // Adjustment starts only past 15 degrees of vehicle pitch, but once the value is nonzero
        // it continues down to 5 degrees, which keeps it from flickering near the threshold.
        float VerticalSlopeNeededToLookForwards = LookChangePercent == 0 ? 15 : 5;

        // A Unity X angle between the threshold and 180 is nose-down. When facing the same way,
        // nose-down raises the value toward 0.3 and nose-up lowers it toward -1; facing away
        // reverses this. Level ground decays the value toward 0, all at 2 per second, so reaching
        // 0.3 from 0 takes 0.15 s.
        if (CamAngleToVehicleAngleDelta <= 90)
        {
            if (VehicleXAngle >= VerticalSlopeNeededToLookForwards && VehicleXAngle <= 180)
            {
                LookChangePercent = LookChangePercent + IncreaseLookChangeSpeed >= 0.3f ? 0.3f : LookChangePercent + IncreaseLookChangeSpeed;
            }
            else if (VehicleXAngle <= 360 - VerticalSlopeNeededToLookForwards && VehicleXAngle > 180)
            {
                LookChangePercent = LookChangePercent - IncreaseLookChangeSpeed <= -1f ? -1f : LookChangePercent - IncreaseLookChangeSpeed;
            }
            else
            {
                if (LookChangePercent > 0)
                {
                    LookChangePercent = LookChangePercent - IncreaseLookChangeSpeed <= 0 ? 0 : LookChangePercent - IncreaseLookChangeSpeed;
                }
                else if (LookChangePercent < 0)
                {
                    LookChangePercent = LookChangePercent + IncreaseLookChangeSpeed >= 0 ? 0 : LookChangePercent + IncreaseLookChangeSpeed;
                }
            }
        }
        else
        {
            if (VehicleXAngle >= VerticalSlopeNeededToLookForwards && VehicleXAngle <= 180)
            {
                LookChangePercent = LookChangePercent - IncreaseLookChangeSpeed <= -1f ? -1f : LookChangePercent - IncreaseLookChangeSpeed;
            }
            else if (VehicleXAngle <= 360 - VerticalSlopeNeededToLookForwards && VehicleXAngle > 180)
            {
                LookChangePercent = LookChangePercent + IncreaseLookChangeSpeed >= 0.3f ? 0.3f : LookChangePercent + IncreaseLookChangeSpeed;
            }
            else
            {
                if (LookChangePercent > 0)
                {
                    LookChangePercent = LookChangePercent - IncreaseLookChangeSpeed <= 0 ? 0 : LookChangePercent - IncreaseLookChangeSpeed;
                }
                else if (LookChangePercent < 0)
                {
                    LookChangePercent = LookChangePercent + IncreaseLookChangeSpeed >= 0 ? 0 : LookChangePercent + IncreaseLookChangeSpeed;
                }
            }
        }

        // Positive values pitch the view down: 0.3 gives 3 degrees down and -1 gives 10 degrees
        // up.
        FinalRot *= Quaternion.Euler(new Vector3(LookChangePercent * 10, 0, 0));

        // With LerpValue 1, the lerp lands fully on FinalRot even when DoLerp is true.
        self.rotation = DoLerp ? Quaternion.Lerp(self.rotation, FinalRot, LerpValue) : FinalRot;
    }

    public void SetFollowTarget(Rigidbody Target)
    {
        // Must be set before driving, or UpdateIngameCam logs an error and returns.
        ActiveFollowTarget = Target;
    }
    
    public float LerpSpeed = 10;

    public void SetCameraAngle(int AngleID, bool IsUserSet = false)
    {
        CameraAngle = AngleID;

        // Any value outside 0 to 4, including NextCameraAngle stepping past 4, wraps to 0.
        if(CameraAngle < 0 || CameraAngle >= 5)
        {
            CameraAngle = 0;
        }

        bool HasTrailer = false;

        if (VehicleManager.Instance.GetActiveVehicle().TrailerControl != null)
        {
            HasTrailer = !VehicleManager.Instance.GetActiveVehicle().TrailerControl.IsTrailerBroken;
        }
         
        // Per-angle settings apply only in driving mode, but the index is saved in every mode.
        switch (CurrentCameraMode)
        {
            case CameraMode.IngameDriving:
                {
                    switch (CameraAngle)
                    {
                        case 0:
                            {
                                MainCamera.nearClipPlane = 0.1f;
                                UpdateFOV(false);
                                // Seeding the easing state starts angle 0 near its target, for
                                // example at 9 against an aim of 12, instead of from another
                                // angle's values.
                                LastFPDistance = HasTrailer ? 22f : 9f;
                                LastWantedHeightAdjustment = HasTrailer ? 11f : 5f;

                                if(IsUserSet)
                                {
                                    IngameMessageManager.Instance.ShowMessage("Full View Camera", 1, 0.2f, true);
                                }
                                break;
                            }
                        case 1:
                            {
                                // A 0.01 near plane lets geometry close to the lens render in
                                // first person, and the FOV offset is halved.
                                MainCamera.nearClipPlane = 0.01f;
                                UpdateFOV(true);
                                LastFPDistance = HasTrailer ? 28f : 9.5f;
                                LastWantedHeightAdjustment = 0f;

                                if (IsUserSet)
                                {
                                    IngameMessageManager.Instance.ShowMessage("1st Person Camera", 1, 0.2f, true);
                                }
                                break;
                            }
                        case 2:
                            {
                                MainCamera.nearClipPlane = 0.1f;
                                UpdateFOV(false);
                                LastFPDistance = HasTrailer ? 28f : 9.5f;
                                LastWantedHeightAdjustment = 6.5f;

                                if (IsUserSet)
                                {
                                    IngameMessageManager.Instance.ShowMessage("Side View Camera", 1, 0.2f, true);
                                }
                                break;
                            }

                        case 3:
                            {
                                MainCamera.nearClipPlane = 0.1f;
                                UpdateFOV(false);
                                LastFPDistance = HasTrailer ? 28f : 9f;
                                LastWantedHeightAdjustment = 9f;

                                if (IsUserSet)
                                {
                                    IngameMessageManager.Instance.ShowMessage("Far View Camera", 1, 0.2f, true);
                                }
                                break;
                            }

                        case 4:
                            {
                                MainCamera.nearClipPlane = 0.1f;
                                UpdateFOV(false);
                                LastFPDistance = 0f;
                                LastWantedHeightAdjustment = 9f;

                                if (IsUserSet)
                                {
                                    IngameMessageManager.Instance.ShowMessage("Cinematic Chase Camera", 1, 0.2f, true);
                                }
                                break;
                            }
                    }

                    break;
                }
        }

        // Start reads this saved value on the next launch.
        PlayerPrefs.SetInt("CameraAngle", CameraAngle);
    }

    private bool HasCameraAngleBeenChangedThisSession;

    public void NextCameraAngle()
    {
        HasCameraAngleBeenChangedThisSession = true;
        // Restarts the analytics minute and marks the session as changed.
        TimeSinceLastCameraAnalyticsLog = 0;

        // SetCameraAngle wraps values past 4 back to 0.
        CameraAngle++;
        SetCameraAngle(CameraAngle, true);
    }
}
