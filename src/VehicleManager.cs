/*
 * Owns the player's trucks. VehicleData describes each truck and reaches its components through
 * its Container, while VehicleManager, a singleton, tracks the active truck by list index. Each
 * in-game frame it adds up speed and hose water and refreshes the HUD. About every tenth frame it
 * turns those sums into miles for total, session and per-truck mileage, drains fuel and water,
 * unlocks trucks and times the angry comment. Mileage is written to PlayerPrefs on quit, on pause
 * and on each truck change. Other methods switch trucks, cycle sirens, and attach, place, hitch or
 * unhitch the trailer through a ConfigurableJoint on the truck.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VehicleData
{
    public string BikeName;
    public bool IsUnlocked;
    public int JobsNeededToUse;
    public float MilageNeededToUse;
    public bool ProNeededToUse;
    /// <summary>
    /// Root object of the truck; each component property below looks its component up here on every
    /// access.
    /// </summary>
    public GameObject Container;

    public bool HasSiren;
    public int TierID;
    public int CargoCapacity;
    public float MaxWaterTankSpace;

    public GameObject PlayerCamera;
    /// <summary>
    /// Current siren mode; ChangeSirenType writes it and NextSiren reads it to pick the next mode.
    /// </summary>
    public VehicleManager.SirenTypes ActiveSirenType;
    /// <summary>
    /// Miles driven in this truck, loaded and saved under a key built from its list index.
    /// </summary>
    public float Mileage;
    // The truck's hitch point, lined up with the trailer's link when parking.
    public Transform linkTransform;

    public Rigidbody SelfRigidbody
    {
        get
        {
            return Container.GetComponent<Rigidbody>();
        }
    }

    public VehicleHandler CarScript
    {
        get
        {
            return Container.GetComponent<VehicleHandler>();
        }
    }

    public void SetBrakeLightsState(bool Active)
    {
        // Both light setters do nothing when the container has no VehicleHandler.
        if (CarScript != null)
        {
            CarScript.AreBrakeLightsOn = Active;
        }
    }

    public void SetAngryLightsState(bool Active)
    {
        if (CarScript != null)
        {
            CarScript.AreAngryLightsOn = Active;
        }
    }

    public SirenHandler Siren
    {
        get
        {
            // Searches from the camera's parent downward, including inactive children, so the
            // siren is found even while it is disabled.
            return PlayerCamera.transform.parent.gameObject.GetComponentInChildren<SirenHandler>(true);
        }
    }

    public Transform Camera1stPersonTransform
    {
        get
        {
            // Looked up by child name, so both camera properties depend on the children being
            // named exactly "1stPerson" and "3rdPerson".
            return PlayerCamera.transform.Find("1stPerson");
        }
    }

    public Transform Camera3rdPersonTransform
    {
        get
        {
            return PlayerCamera.transform.Find("3rdPerson");
        }
    }

    public CameraFollow Camera3rdPersonScript
    {
        get
        {
            return Camera3rdPersonTransform.GetComponent<CameraFollow>();
        }
    }

    public GameObject TrailerContainer
    {
        get
        {
            // Comes from the VehicleHandler, so the container needs one. TrailerControl in turn
            // reads its component from this object.
            return CarScript.TrailerContainer;
        }
    }

    public TrailerController TrailerControl
    {
        get
        {
            return TrailerContainer.GetComponent<TrailerController>();
        }
    }
}

public class VehicleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later VehicleManager leaves the existing instance in place.
    /// </summary>
    public static VehicleManager Instance;

    public List<VehicleData> Vehicles = new List<VehicleData>();
    public UILabel IngameSpeedometerLabel;
    public UILabel IngameTotalDriveDistanceLabel;
    public UISprite SpecialActionButton;

    public GameObject RepairTrailerButton;
    public GameObject UnlinkTrailerButton;

    public int ActiveVehicleId { get; set; }

    public float TotalDriveDistance { get; set; }
    public float TotalDriveDistanceSession { get; set; }

    public UIWidget IngameSpeedometerInnerBar;

    public UILabel IngameHoseLengthLabel;
    public UIWidget IngameHoseLengthInnerBar;

    public GameObject AngryComment;

    private string LastDriveDistance;
    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;
    private float DriveDistanceSinceLastFlush;
    private float WaterAmountSinceLastFlush;
    /// <summary>
    /// Frames since the last mileage flush. Update refreshes the HUD when it is even and flushes
    /// once it reaches 10.
    /// </summary>
    private int FramesSinceLastFlush;
    private float AngryOnScreenTime;
    private bool IsAngryOnScreen;
    private int LastSpeed = -1;
    /// <summary>
    /// Set only for a successful pick-up in ToggleTrailer, which reads and clears it within the
    /// same call.
    /// </summary>
    private bool spawnItem = false;

    /// <summary>
    /// Starts at -10, so the first angry comment needs 30 seconds of counted time, against 20
    /// seconds between later ones.
    /// </summary>
    private float TimeSinceAngryOnScreen = -10f;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;

        TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0);

        for (int I = 0; I < Vehicles.Count; I++)
        {
            // Per-truck keys use the list index, so reordering Vehicles moves saved mileage to
            // other trucks.
            Vehicles[I].Mileage = PlayerPrefs.GetFloat("DriveDistance_" + I, 0); 
        }
    }

    private void Start()
    {
        for (int I = 0; I < Vehicles.Count; I++)
        {
            // Unlocks every truck whose requirements are already met, without the message Update
            // shows for unlocks during play.
            if (!Vehicles[I].IsUnlocked && CanUseVehicle(I))
            {
                Vehicles[I].IsUnlocked = true;
            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveDriveDistance();
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Saves on both pausing and resuming, since isPaused is not checked.
        if (TotalDriveDistance > 0)
        {
            SaveDriveDistance();
        }
    }

    public void SaveDriveDistance()
    {
        // With no distance recorded nothing is written, including per-truck mileage.
        if (TotalDriveDistance <= 0)
        {
            return;
        }

        PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);


        for (int I = 0; I < Vehicles.Count; I++)
        {
            PlayerPrefs.SetFloat("DriveDistance_" + I, Vehicles[I].Mileage);
        }

        PlayerPrefs.Save();
    }

    public void SetSpecialActionButtonSprite(string SpriteName)
    {
        SpecialActionButton.spriteName = SpriteName;
    }

    public void updateTrailerButtons()
    {
        TrailerController TrailerControl = GetActiveVehicle().TrailerControl;
        // The repair button shows only when the active truck has a trailer controller that reports
        // the trailer broken.
        SetTrailerRepairButton(TrailerControl != null && TrailerControl.IsTrailerBroken);
    }

    public void SetTrailerRepairButton(bool Active)
    {
        RepairTrailerButton.SetActive(Active);
    }

    public void UpdateSpeedLabel(string Speed)
    {
        if (IngameSpeedometerLabel == null)
        {
            return;
        }

        IngameSpeedometerLabel.text = Speed + " mph";
    }

    public void UpdateSpeedBar(float Speed, float MaxSpeed)
    {
        if (IngameSpeedometerInnerBar == null)
        {
            return;
        }

        // Moves the bar's right anchor to the speed fraction, clamped to 0..1; for example, 30 of
        // 60 mph gives 0.5. The hose bar below works the same way.
        IngameSpeedometerInnerBar.rightAnchor.Set(Mathf.Clamp01(Speed / MaxSpeed), 0);
        IngameSpeedometerInnerBar.ResetAndUpdateAnchors();
    }

    public void UpdateHoseLengthLabel(string Length)
    {
        if (IngameHoseLengthLabel == null)
        {
            return;
        }

        IngameHoseLengthLabel.text = Length + "m";
    }

    public void UpdateHoseLengthBar(float Length, float MaxLength)
    {
        if (IngameHoseLengthInnerBar == null)
        {
            return;
        }

        IngameHoseLengthInnerBar.rightAnchor.Set(Mathf.Clamp01(Length / MaxLength), 0);
        IngameHoseLengthInnerBar.ResetAndUpdateAnchors();
    }

    public void UpdateDriveDistanceLabel(string Distance)
    {
        if (IngameTotalDriveDistanceLabel == null)
        {
            return;
        }

        IngameTotalDriveDistanceLabel.text = Distance + "mi";
    }

    public void RestoreLastPlayerVelocities()
    {
        Rigidbody Body = GetActiveVehicle().SelfRigidbody;

        // Puts back the velocities FixedUpdate recorded at the last physics step while in game.
        Body.velocity = LastVelocity;
        Body.angularVelocity = LastAngularVelocity;
    }

    public void RestoreLastPlayerTrailerVelocities()
    {
        TrailerController Trailer = GetActiveVehicle().TrailerControl;

        if (Trailer != null)
        {
            Trailer.RestoreLastVelocities();
        }
    }

    private void FixedUpdate()
    {
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        Rigidbody Body = GetActiveVehicle().SelfRigidbody;

        if (Body != null)
        {
            LastVelocity = Body.velocity;
            // Recorded every physics step while in game, so RestoreLastPlayerVelocities has recent
            // values to restore.
            LastAngularVelocity = Body.angularVelocity;
        }
    }

    private void Update()
    {
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        VehicleData VehicleData = GetActiveVehicle();
        // Water is counted as seconds with the hose on; the sum goes to DrainWater at the next
        // flush.
        float FirefighterIngameWaterAmount = GameManager.Instance.Player.IsHoseActive ? Time.deltaTime : 0;
        // GetSpeed returns mph. Its absolute value is used, so reversing also adds distance.
        float PlayerSpeed = Mathf.Abs(Instance.GetSpeed());

        if (VehicleData.CarScript != null)
        {
            // Adds the speed itself, not speed times time; the flush below converts the sum into
            // miles.
            DriveDistanceSinceLastFlush += PlayerSpeed;
            WaterAmountSinceLastFlush += FirefighterIngameWaterAmount;

            // Prevent mouse from tricking the camera when applying fake velocity when tires are skidding
            if (VehicleData.CarScript.SelfVehicleTireEffects.IsTiresSkidding())
            {
                CameraManager.Instance.EnableOverrideVelocity(VehicleData.Camera3rdPersonTransform.forward, true);
            }
            else
            {
                CameraManager.Instance.DisableOverrideVelocity(true);
            }

            // The HUD refreshes only on even frame counts. Vehicle mode shows speed; otherwise it
            // shows hose length.
            if (FramesSinceLastFlush % 2 == 0)
            {
                if (GameManager.Instance.IsInVehicleMode)
                {
                    float MaxSpeed = VehicleData.CarScript.GetMaxSpeed();

                    UpdateSpeedLabel(PlayerSpeed.ToString("F0"));
                    UpdateSpeedBar(PlayerSpeed, MaxSpeed);
                }
                else
                {
                    UpdateHoseLengthLabel(RopeHandler.Instance.CurRopeDistance.ToString("F0"));
                    UpdateHoseLengthBar(RopeHandler.Instance.CurRopeDistance, RopeHandler.Instance.MaxRopeDistance);
                }
            }

            if (FramesSinceLastFlush >= 10)
            {
                // Turns the summed mph into miles: dividing by 3600 gives miles per second summed
                // over frames, then this is multiplied by this frame's deltaTime. Example: 10
                // frames at 60 mph with deltaTime 1/60 gives 600 / 3600 / 60 ≈ 0.00278 miles,
                // which is 60 mph for one sixth of a second. The first flush sums 11 frames and
                // later ones 10, since the counter restarts at 0 and is raised to 1 before the
                // next frame.
                DriveDistanceSinceLastFlush = DriveDistanceSinceLastFlush / 60 / 60 * Time.deltaTime;

                TotalDriveDistance += DriveDistanceSinceLastFlush;
                TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
                VehicleData.Mileage += DriveDistanceSinceLastFlush;

                UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

                // Fuel and water drain only on builds that are neither Android TV nor premium, and
                // only for players who have bought nothing.
                if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything && !GameManager.Instance.IsPremiumBuild)
                {
                    FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
                    FuelManager.Instance.DrainWater(WaterAmountSinceLastFlush);
                }

                // Only non-buyers are checked here. For buyers CanUseVehicle is always true, and
                // Start unlocks every truck.
                if (!SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything)
                {
                    for (int I = 0; I < Vehicles.Count; I++)
                    {
                        if (!Vehicles[I].IsUnlocked && CanUseVehicle(I))
                        {
                            Vehicles[I].IsUnlocked = true;
                            IngameMessageManager.Instance.ShowMessage("New truck unlocked!\n" + Vehicles[I].BikeName, 5, 1, true);
                            GameManager.Instance.SetIngameBikeSelectFlashState(true);
                        }
                    }
                }

                if (IsAngryOnScreen)
                {
                    // Time on screen is estimated as this frame's deltaTime times the frames since
                    // the last flush. After 5 seconds the comment hides, and the 20-second wait
                    // that PlayerCollisionRegistered checks begins.
                    AngryOnScreenTime += Time.deltaTime * FramesSinceLastFlush;

                    if (AngryOnScreenTime >= 5)
                    {
                        AngryComment.SetActive(false);

                        IsAngryOnScreen = false;
                        TimeSinceAngryOnScreen = 0;
                        AngryOnScreenTime = 0;
                    }
                }
                else
                {
                    TimeSinceAngryOnScreen += Time.deltaTime * FramesSinceLastFlush;
                }

                DriveDistanceSinceLastFlush = 0;
                WaterAmountSinceLastFlush = 0;
                FramesSinceLastFlush = 0;
            }
        }

        FramesSinceLastFlush += 1;
    }

    public void PlayerCollisionRegistered()
    {
        // A collision shows the angry comment only if none is showing and at least 20 seconds of
        // counted time have passed since the last one hid.
        if (TimeSinceAngryOnScreen >= 20 && !IsAngryOnScreen)
        {
            IsAngryOnScreen = true;
            AngryOnScreenTime = 0;
            TimeSinceAngryOnScreen = 0;

            AngryComment.SetActive(true);
        }
    }

    public bool CanUseVehicle(int VehicleId)
    {
        // A truck unlocks when all three requirements are met together; any purchase or a premium
        // build unlocks every truck.
        return (HasEnoughMiles(VehicleId) && HasEnoughJobs(VehicleId) && HasNeededProStatus(VehicleId)) ||
            (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild);
    }

    public bool HasEnoughMiles(int VehicleId)
    {
        return (TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse);
    }

    public bool HasEnoughJobs(int VehicleId)
    {
        return (CargoMissionManager.Instance.TotalJobsCompleted >= Vehicles[VehicleId].JobsNeededToUse);
    }

    public bool HasNeededProStatus(int VehicleId)
    {
        return (Vehicles[VehicleId].ProNeededToUse ? (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild) : true);
    }

    public float MilesNeededVehicle(int VehicleId)
    {
        // Negative once the requirement is met; JobsNeededVehicle works the same way.
        return (Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance);
    }

    public int JobsNeededVehicle(int VehicleId)
    {
        return (Vehicles[VehicleId].JobsNeededToUse - CargoMissionManager.Instance.TotalJobsCompleted);
    }

    public void LoadSavedVehicleSelection()
    {
        int SelectedVehId = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;
        // With ChangePos false, the previous truck is hidden but no truck is spawned at its pose.
        OnVehicleChanged(SelectedVehId, false);
    }

    #region Vehicles

    public enum SirenTypes
    {
        None,
        Stinger,
        Wail,
        Yelp,
    }

    public void HideAllVehicles()
    {
        for (int I = 0; I < Vehicles.Count; I++)
        {
            Vehicles[I].Container.SetActive(false);
            if (Vehicles[I].TrailerContainer != null) Vehicles[I].TrailerContainer.SetActive(false);
        }
    }

    public void SpawnVehicle(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
    {
        // Every truck is hidden first, and a null Vehicle means the active one.
        HideAllVehicles();

        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }
        
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

        // The body is kinematic while it is stopped and placed, so no velocity carries through the
        // move. Physics resumes once the truck is active again.
        Vehicle.SelfRigidbody.isKinematic = true;
        Vehicle.Container.transform.position = Position;
        Vehicle.Container.transform.rotation = Rotation;
        
        Vehicle.Container.SetActive(true);
        Vehicle.SelfRigidbody.isKinematic = false;

        // Add vehicle and trailer transforms to traffic lane manager
        TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);
        // Both the truck and its trailer are registered, so this expects the truck to have a
        // trailer container.
        TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.TrailerContainer.transform);

        // Ensure that the camera follows the new vehicle
        CameraManager.Instance.SetFollowTarget(Vehicle.SelfRigidbody);
    }

    public void spawnTrailer()
    {
        VehicleData activevehicle = GetActiveVehicle();
        TrailerController trailer = activevehicle.TrailerControl;

        if (activevehicle.TrailerContainer != null)
        {
            // Activating the trailer first makes ResetTrailer take its repositioning branch
            // instead of calling spawnTrailer again. The trailer stays kinematic until the joint
            // is rebuilt.
            activevehicle.TrailerContainer.SetActive(true);
            trailer.SelfRigidbody.velocity = Vector3.zero;
            trailer.SelfRigidbody.angularVelocity = Vector3.zero;
            trailer.SelfRigidbody.isKinematic = true;            
        }

        // Ensure trailer is attached to vehicle
        VehicleManager.Instance.ResetTrailer();

        if (trailer != null)
        {
            trailer.SelfRigidbody.isKinematic = false;
        }

        // Truck and trailer are both stopped after hitching, so they start at rest on the new
        // joint.
        activevehicle.SelfRigidbody.velocity = Vector3.zero;
        activevehicle.SelfRigidbody.angularVelocity = Vector3.zero;

        if (trailer != null)
        {
            trailer.SelfRigidbody.velocity = Vector3.zero;
            trailer.SelfRigidbody.angularVelocity = Vector3.zero;
        }
    }

    public void OnVehicleChanged(int NewVehicleId, bool ChangePos = true)
    {
        // Mileage is saved before ActiveVehicleId changes, so it is stored under the current
        // selection.
        SaveDriveDistance();

        int OldVehicleId = ActiveVehicleId;

        // An id at or beyond the list size logs a warning and changes nothing.
        if (Vehicles.Count > NewVehicleId)
        {
            ActiveVehicleId = NewVehicleId;

            if (OldVehicleId >= 0)
            {
                // The new truck spawns at the previous truck's pose.
                VehicleData NewVehicle = GetActiveVehicle();
                VehicleData OldVehicle = Vehicles[OldVehicleId];

                // The old truck and its trailer are hidden even when ChangePos is false; in that
                // case nothing new is shown here.
                OldVehicle.Container.SetActive(false);

                if(OldVehicle.TrailerControl != null)
                {
                    OldVehicle.TrailerContainer.SetActive(false);
                }

                if (ChangePos)
                {
                    SpawnVehicle(NewVehicle, OldVehicle.Container.transform.position, OldVehicle.Container.transform.rotation);
                }
            }

            SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
            // The choice is stored so LoadSavedVehicleSelection can restore it.
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }
        else
        {
            Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
        }
    }

    public VehicleData GetActiveVehicle()
    {
        return Vehicles[ActiveVehicleId];
    }

    public void NextSiren()
    {
        VehicleData Car = GetActiveVehicle();

        // Cycles Stinger, Wail, Yelp, None and back to Stinger.
        switch (Car.ActiveSirenType)
        {
            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail);
                break;
            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp);
                break;
            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None);
                break;
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger);
                break;
        }
    }

    public void ToggleSpecialAction()
    {
        // Needs the active truck to have a trailer, because the special action belongs to the
        // trailer controller.
        GetActiveVehicle().TrailerControl.ToggleSpecialAction();
    }
	
	public bool IsActiveVehicleSirenOn()
    {
        return GetActiveVehicle().ActiveSirenType != SirenTypes.None;
    }
	
	public bool HasActiveVehicleGotSiren()
    {
        VehicleData Car = GetActiveVehicle();
		
		// Reports a siren only when the stinger clip exists, the same test ChangeSirenType uses.
		if(Car.CarScript.SelfVehicleAudio.StingerSiren == null)
		{
			return false;
		}
		
		return true;
    }

    public void ChangeSirenType(SirenTypes Type)
    {
        VehicleData Car = GetActiveVehicle();

        // A truck without a stinger clip is treated as having no siren, so any request becomes
        // None.
        if (Car.CarScript.SelfVehicleAudio.StingerSiren == null)
        {
            Type = SirenTypes.None;
        }

        Car.ActiveSirenType = Type;

        SoundManager.SoundList AudioSourceClip = SoundManager.SoundList.SirenStinger;

        switch (Type)
        {
            case SirenTypes.Stinger:
                AudioSourceClip = SoundManager.SoundList.SirenStinger;
                break;
            case SirenTypes.Wail:
                AudioSourceClip = SoundManager.SoundList.SirenWail;
                break;
            case SirenTypes.Yelp:
                AudioSourceClip = SoundManager.SoundList.SirenYelp;
                break;
            case SirenTypes.None:
                break;
        }

        if (IngameLabelManager.Instance != null)
        {
            IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, string.Empty);
        }

        // Every truck's sirens are stopped first, so at most the chosen one plays afterwards.
        for (int I = 0; I < Vehicles.Count; I++)
        {
            if (Vehicles[I].CarScript != null)
            {
                VehicleHandler Handler = Vehicles[I].CarScript;

                if (Handler.SelfVehicleAudio != null)
                {
                    if (Handler.SelfVehicleAudio.StingerSiren != null)
                        Handler.SelfVehicleAudio.StingerSiren.Stop();
                    if (Handler.SelfVehicleAudio.WailSiren != null)
                        Handler.SelfVehicleAudio.WailSiren.Stop();
                    if (Handler.SelfVehicleAudio.YelpSiren != null)
                        Handler.SelfVehicleAudio.YelpSiren.Stop();
                }
            }
        }

        if (Type != SirenTypes.None)
        {
            switch (AudioSourceClip)
            {
                case SoundManager.SoundList.SirenStinger:
                    if (Car.CarScript.SelfVehicleAudio.StingerSiren != null)
                    {
                        Car.CarScript.SelfVehicleAudio.StingerSiren.Play();
                        Car.Siren.SetSirenState(true);
                    }
                    break;
                case SoundManager.SoundList.SirenWail:
                    if (Car.CarScript.SelfVehicleAudio.WailSiren != null)
                    {
                        Car.CarScript.SelfVehicleAudio.WailSiren.Play();
                        Car.Siren.SetSirenState(true);
                    }
                    break;
                case SoundManager.SoundList.SirenYelp:
                    if (Car.CarScript.SelfVehicleAudio.YelpSiren != null)
                    {
                        Car.CarScript.SelfVehicleAudio.YelpSiren.Play();
                        Car.Siren.SetSirenState(true);
                    }
                    break;
            }
        }
        else
        {
            // Turning sirens off also switches the siren object off. A mode change switches it on
            // only when the matching clip exists.
            Car.Siren.SetSirenState(false);
        }
    }

    public float GetSpeed()
    {
        VehicleData Car = GetActiveVehicle();
        float Speed = 0;
        
        if (Car.CarScript != null)
        {
            // 2.23694 is the metres-per-second to miles-per-hour ratio, matching the " mph" speed
            // label.
            Speed = Car.CarScript.GetSpeed() * 2.23694f;
        }

        return Speed;
    }

    //handle trailer functions by button press

    public void ToggleTrailer(bool PlayerCalled = false, VehicleData Vehicle = null)
    {
        // At mission step 3 the trailer button does nothing.
        if (CargoMissionManager.Instance.missionStep == 3)
        {
            return;
        }

        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // At step 0 the button acts as a pick-up. It needs an active fire group and
        // pickupTrailer() returning true, and it sets spawnItem so the trailer is hitched and its
        // items respawned.
        if (CargoMissionManager.Instance.missionStep == 0)
        {
            if (CargoMissionManager.Instance.ActiveFireGroup == null)
            {
                return;
            }
                
            if (!CargoMissionManager.Instance.pickupTrailer())
            {
                return;
            }
            spawnItem = true;
        }
        else if (Vector3.Distance(GetActiveVehicle().Container.transform.position, GetActiveVehicle().TrailerContainer.transform.position) > 7.5f)
        {
            // Outside step 0, the trailer must be within 7.5 units of the truck or nothing
            // happens.
            return;
        }

        if (Vehicle.TrailerContainer != null)
        {
            if (Vehicle.TrailerControl.gameObject.activeInHierarchy)
            {
                // At the pick-up a trailer still hitched from the last job is hitched again.
                if (Vehicle.CarScript.SelfJoint != null && !spawnItem)
                {

                    // Outside a pick-up, a hitched trailer is unhitched, and an active fire group
                    // is told the trailer was dropped.
                    UnlinkTrailer();

                    if (CargoMissionManager.Instance.ActiveFireGroup != null)
                    {
                        CargoMissionManager.Instance.droppedTrailer();
                    }
                    return;
                }
                else
                {
                    // Items are removed and the old joint destroyed before the trailer is moved
                    // and a fresh joint is built.
                    RemoveTrailerItems(Vehicle);
                    DestroyJoint(Vehicle);
                    updateTrailerButtons();

                    Vehicle.TrailerControl.ResetTrailer(PlayerCalled);
                    // Places the trailer behind the truck using a per-truck up and back offset,
                    // chosen by ActiveVehicleId rather than by the Vehicle argument; ids above 3
                    // leave it where it is. For id 1 the trailer goes 0.85 up and 2.25 back from
                    // the truck.
                    switch (VehicleManager.Instance.ActiveVehicleId)
                    {
                        case 0:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                                + Vehicle.Container.transform.up * 1.1f
                                + Vehicle.Container.transform.forward * -1.9f;
                            break;
                        case 1:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                                + Vehicle.Container.transform.up * 0.85f
                                + Vehicle.Container.transform.forward * -2.25f;
                            break;
                        case 2:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                                + Vehicle.Container.transform.up * 0.6f
                                + Vehicle.Container.transform.forward * -3.5f;
                            break;
                        case 3:
                            Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                                + Vehicle.Container.transform.up * 0.85f
                                + Vehicle.Container.transform.forward * -0.8f;
                            break;
                    }

                    // Copies the truck's rotation so the joint is built with the trailer lined up.
                    Vehicle.TrailerContainer.transform.localEulerAngles = Vehicle.Container.transform.localEulerAngles;
                    RebuildJoint(Vehicle);
                }
            }
            else
            {
                // An inactive trailer is activated and hitched through spawnTrailer.
                spawnTrailer();
                IngameMessageManager.Instance.ShowMessage("Trailer attached!", 2.0f, 0.1f, true);
            }
        }
        if (spawnItem)
        {
            // Respawns the pick-up's items from the spawner group id held by the active fire
            // group.
            RespawnSpecificTrailerItems(CargoMissionManager.Instance.ActiveFireGroup.ItemSpawnerGroupId);
            spawnItem = false;
        }
    }

    public void ResetTrailer(bool PlayerCalled = false, VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            // Same placement as ToggleTrailer's hitch branch, but without the mission and distance
            // checks.
            if (Vehicle.TrailerControl.gameObject.activeInHierarchy)
            {
                RemoveTrailerItems(Vehicle);
                DestroyJoint(Vehicle);
                updateTrailerButtons();
                Vehicle.TrailerControl.ResetTrailer(PlayerCalled);
                switch (VehicleManager.Instance.ActiveVehicleId)
                {
                    case 0:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                            + Vehicle.Container.transform.up * 1.1f
                            + Vehicle.Container.transform.forward * -1.9f;
                        break;
                    case 1:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                            + Vehicle.Container.transform.up * 0.85f
                            + Vehicle.Container.transform.forward * -2.25f;
                        break;
                    case 2:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                            + Vehicle.Container.transform.up * 0.6f
                            + Vehicle.Container.transform.forward * -3.5f;
                        break;
                    case 3:
                        Vehicle.TrailerContainer.transform.localPosition = Vehicle.Container.transform.localPosition
                            + Vehicle.Container.transform.up * 0.85f
                            + Vehicle.Container.transform.forward * -0.8f;
                        break;
                }
                Vehicle.TrailerContainer.transform.localEulerAngles = Vehicle.Container.transform.localEulerAngles;
                RebuildJoint(Vehicle);
            }
            else
            {
                spawnTrailer();
            }
        }
        // The message shows in every case, even when the truck has no trailer container.
        IngameMessageManager.Instance.ShowMessage("Trailer attached!", 2.0f, 0.1f, true);
    }

    public void RemoveTrailerItems(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            Vehicle.TrailerControl.CleanupTrailerItems();
        }
    }

    public void RespawnTrailerItems(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        if (Vehicle.TrailerContainer != null)
        {
            // Respawns with argument 0, whereas RespawnSpecificTrailerItems passes the caller's
            // value.
            Vehicle.TrailerControl.SpawnTrailerItems(0);
        }
    }

    public void RespawnSpecificTrailerItems(int cargo)
    {
        VehicleData Vehicle = GetActiveVehicle();
        if (Vehicle.TrailerContainer != null)
        {
            Vehicle.TrailerControl.SpawnTrailerItems(cargo);
        }
    }

    public void DestroyJoint(VehicleData Vehicle = null)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // Acts only when the handler records a joint. It removes the container's first
        // ConfigurableJoint and clears the record, so RebuildJoint will add a new one.
        if (Vehicle.CarScript.SelfJoint != null)
        {
            ConfigurableJoint ExistingJoint = Vehicle.Container.GetComponent<ConfigurableJoint>();

            if (ExistingJoint != null)
            {
                Destroy(ExistingJoint);
            }

            Vehicle.CarScript.SelfJoint = null;
        }
    }

    public void RebuildJoint(VehicleData Vehicle = null, bool ForceAddJoint = false)
    {
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }

        // Adds a joint only when none is recorded, unless ForceAddJoint asks for one anyway.
        if (Vehicle.CarScript.SelfJoint == null || ForceAddJoint)
        {
            ConfigurableJoint NewJoint = Vehicle.Container.AddComponent<ConfigurableJoint>();
            NewJoint.connectedBody = Vehicle.TrailerContainer.GetComponent<Rigidbody>();

            // The anchor is the hitch point in the truck's local space, set per truck id; ids
            // above 3 keep the default anchor.
            switch (VehicleManager.Instance.ActiveVehicleId)
            {
                case 0:
                    NewJoint.anchor = new Vector3(0f, 1.1f, -1.9f);
                    break;
                case 1:
                    NewJoint.anchor = new Vector3(0f, 0.85f, -2.25f);
                    break;
                case 2:
                    NewJoint.anchor = new Vector3(0f, 0.6f, -3.5f);
                    break;
                case 3:
                    NewJoint.anchor = new Vector3(0f, 0f, -0.8f);
                    break;
            }
            NewJoint.axis = new Vector3(0.0f, 1.0f, 0.0f);
            NewJoint.autoConfigureConnectedAnchor = true;
            // The hitch point cannot slide in any direction; only rotation is allowed, within the
            // limits below.
            NewJoint.xMotion = ConfigurableJointMotion.Locked;
            NewJoint.yMotion = ConfigurableJointMotion.Locked;
            NewJoint.zMotion = ConfigurableJointMotion.Locked;
            // axis makes the joint's X axis the up direction, so turning about it is limited to
            // ±80 degrees. Swing about Y is limited to 15 degrees, and rotation about Z is locked.
            NewJoint.angularXMotion = ConfigurableJointMotion.Limited;
            NewJoint.angularYMotion = ConfigurableJointMotion.Limited;
            NewJoint.angularZMotion = ConfigurableJointMotion.Locked;
            NewJoint.projectionMode = JointProjectionMode.PositionAndRotation;
            NewJoint.configuredInWorldSpace = true;
            SoftJointLimit lowXLimit = new SoftJointLimit();
            lowXLimit.limit = -80f;
            SoftJointLimit highXLimit = new SoftJointLimit();
            highXLimit.limit = 80f;
            SoftJointLimit yLimit = new SoftJointLimit();
            yLimit.limit = 15f;
            NewJoint.lowAngularXLimit = lowXLimit;
            NewJoint.highAngularXLimit = highXLimit;
            NewJoint.angularYLimit = yLimit;

            switch (VehicleManager.Instance.ActiveVehicleId)
            {
                case 0:
                    // connectedMassScale scales the trailer's inverse mass in this joint, so the
                    // solver treats the trailer as 10 or 12 times lighter relative to the truck.
                    NewJoint.connectedMassScale = 10f;
                    break;
                case 1:
                    NewJoint.connectedMassScale = 12f;
                    break;
                case 2:
                    NewJoint.connectedMassScale = 10f;
                    break;
                case 3:
                    NewJoint.connectedMassScale = 12f;
                    break;
            }

            NewJoint.enablePreprocessing = false;
            // An infinite breakForce means physics never breaks the hitch; unhitching goes through
            // UnlinkTrailer.
            NewJoint.breakForce = Mathf.Infinity;

            // Recording the joint lets DestroyJoint and ToggleTrailer's hitched check find it.
            Vehicle.CarScript.SelfJoint = NewJoint;

            Vehicle.CarScript.MarkUnbreakableTrailer(5);
        }
    }

    public void UnlinkTrailer(bool showMessage = true)
    {
        // Unhitches by calling the handler's OnJointBreak directly with zero force instead of
        // waiting for physics.
        GetActiveVehicle().CarScript.OnJointBreak(0.0f);

        if (showMessage)
        {
            IngameMessageManager.Instance.ShowMessage("Trailer detached!", 2, 0.1F, true);
        }
    }
    public void FlipVehicle()
    {
        VehicleData Car = GetActiveVehicle();

        if (Car.CarScript != null)
        {
            // Flipping cleans up the level and enters the game again, rather than rotating the
            // truck.
            GameManager.Instance.CleanupLevel();
            GameManager.Instance.EnterGame();
        }
    }

    public void RepairVehicle()
    {
        VehicleData Car = GetActiveVehicle();

        if (Car.CarScript != null)
        {
            // Repair is left to the truck's handler and is skipped when there is none.
            Car.CarScript.RepairVehicle();
        }
    }

    #endregion
}
