/*
 * Plays a spell's timed effects. Nothing runs until Initialize sets the targets and sets started.
 * After that, each Update adds to the elapsed time and fires every configured entry whose
 * startTime has passed, once each, by recording it in the matching started list. Entries spawn
 * prefabs or projectiles, play source and target animations and sounds, pass movement data to
 * entities, shake and move the camera, and dim then fade back the global light. Once TotalDuration
 * is reached, one return camera move starts, and moved entities that had no move animation get
 * their new coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestAnimation : MonoBehaviour
{
	/// <summary>
	/// Seconds since the first started Update. Entries fire when this is strictly greater than
	/// their startTime, so an entry with startTime 0 fires on the first frame with a positive
	/// deltaTime.
	/// </summary>
	private float ellapsedTime;

	/// <summary>
	/// The animations as a loop.
	/// </summary>
	public List<AnimationModel> animations = new List<AnimationModel>();

	/// <summary>
	/// The animations applied to source.
	/// </summary>
	public List<SourceAnimation> sourceAnimations = new List<SourceAnimation>();

	/// <summary>
	/// The animations applied to targets.
	/// </summary>
	public List<TargetAnimation> targetAnimations = new List<TargetAnimation>();

	/// <summary>
	/// The sounds to be played.
	/// </summary>
	public List<AnimationSound> sounds = new List<AnimationSound>();

	public List<CameraShakeAnimation> shakes = new List<CameraShakeAnimation>();
    public List<CameraMovingAnimation> cameras = new List<CameraMovingAnimation>();
    public List<CameraMovingAnimation> camerasStatic = new List<CameraMovingAnimation>();
	public List<TextAnimation> textAnimations = new List<TextAnimation>();
	public List<MovedEntityAnimation> movedEntityAnimations = new List<MovedEntityAnimation>();

    /// <summary>
    /// The time when the animation ends.
    /// </summary>
    public float TotalDuration;
	public bool turnOffTheLight;
	public float turnOnTheLightTime;

	/// <summary>
	/// The affected entities; effects of type TARGET, ALLY and TARGET_PROJECTILE are spawned for
	/// each of them.
	/// </summary>
	private List<AnimatedEntity> targets = new List<AnimatedEntity>();
	/// <summary>
	/// The damaged entities, used to filter effects that set onlyOnDamagedEntity.
	/// </summary>
	private List<AnimatedEntity> damagedTarget = new List<AnimatedEntity>();
	private List<AnimatedEntity> allyAffected = new List<AnimatedEntity>();
	private List<AnimatedEntity> healedAffected = new List<AnimatedEntity>();

	/// <summary>
	/// Movement data for the launcher and for affected targets, split up in
	/// associateImpactedTargetsWithTargetAnimations.
	/// </summary>
	private List<CharacterLaunchSpellAction.MovedEntityData> movedLauncher = new List<CharacterLaunchSpellAction.MovedEntityData>();
	private List<CharacterLaunchSpellAction.MovedEntityData> movedTargets = new List<CharacterLaunchSpellAction.MovedEntityData>();

	/// <summary>
	/// An entry in one of these lists has already fired; the Contains checks keep each entry from
	/// firing twice.
	/// </summary>
	private List<AnimationModel> startedAnimations = new List<AnimationModel>();
	private List<SourceAnimation> startedSourceAnimations = new List<SourceAnimation>();
	private List<TargetAnimation> startedTargetAnimations = new List<TargetAnimation>();
	private List<AnimationSound> startedSounds = new List<AnimationSound>();
	private List<CameraShakeAnimation> startedShakes = new List<CameraShakeAnimation>();
    private List<CameraMovingAnimation> startedCameras = new List<CameraMovingAnimation>();
	private List<CameraMovingAnimation> startedCamerasStatic = new List<CameraMovingAnimation>();
	private List<TextAnimation> startedTextAnimations = new List<TextAnimation>();
	private List<MovedEntityAnimation> startedMovedEntityAnimations = new List<MovedEntityAnimation>();


    /// <summary>
    /// The return point for the end-of-animation camera move; it keeps this default unless the
    /// first static camera move records the real position.
    /// </summary>
    UnityEngine.Vector3 initialCameraPosition = new Vector3(5.0f, 5.0f, 5.0f);
	/// <summary>
	/// True until the light has been dimmed; after that it also marks that the fade back has been
	/// started.
	/// </summary>
	private bool lightState = true;
	private bool firstUpdate = true;
	/// <summary>
	/// The light intensity read before dimming, which the fade back aims for.
	/// </summary>
	private float startIntensity = 1.0f;
	/// <summary>
	/// False when the light was already below 0.25, so the light was not dimmed and no fade is
	/// needed.
	/// </summary>
	private bool needSwitchOn = true;

	private AnimatedEntity source;
	private Light globalLight;
	private CameraShaking cameraShaking;
	private Text text;
	private ModelEntity.Orientation orientation;

	/// <summary>
	/// The number of launcher and target move animations fired; zero means the end step writes the
	/// new coordinates directly.
	/// </summary>
	private int launcherMoveAnimationCount;
	private int targetMoveAnimationCount;

	private bool started;
	private bool fadeInStart = false;
	private bool fadeInEnd = false;
	private float intensityDiff;
	/// <summary>
	/// Makes the end-of-animation camera return and coordinate writes happen on one pass only.
	/// </summary>
	private bool positionChangedNotified;

	void Start() {

	}

	/// <summary>
	/// Needs a GameObject named "Directional Light" that has a Light component; CameraShaking may
	/// be absent.
	/// </summary>
	public void Initialize(AnimatedEntity source, ModelEntity.Orientation orientation, List<AnimatedEntity> damagedTargets, List<AnimatedEntity> affectedEntities, List<AnimatedEntity> allyEntities,
		List<AnimatedEntity> healedEntities, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData)
	{
		GameObject globalLightGameObject = GameObject.Find("Directional Light");
		globalLight = globalLightGameObject.GetComponent<Light>();
		cameraShaking = GameObject.FindObjectOfType<CameraShaking>();
		this.orientation = orientation;
		this.source = source;
		associateImpactedTargetsWithTargetAnimations(source, damagedTargets, affectedEntities, healedEntities, movedEntityData);
        started = true;
    }

	private void associateImpactedTargetsWithTargetAnimations(AnimatedEntity source, List<AnimatedEntity> damagedEntities, List<AnimatedEntity> affectedEntities,
		List<AnimatedEntity> healedEntities, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData) {

		// Affected entities are appended, so every call adds to the targets already held.
		this.targets.AddRange(affectedEntities);
		this.healedAffected.AddRange(healedEntities);

		// Launcher data goes to movedLauncher first, even when the launcher is also a target. Data
		// for an entity that is neither the launcher nor an affected entity is dropped.
		foreach (CharacterLaunchSpellAction.MovedEntityData data in movedEntityData) {

			if (source == data.animatedEntity) {
				movedLauncher.Add(data);
			}
			else if (targets.Contains(data.animatedEntity)) { 
				movedTargets.Add(data);
			}
		}

		// Every damaged entity is added to every target animation's targets list, so each targets
		// list must already exist.
		foreach (AnimatedEntity damagedEntity in damagedEntities) {
			damagedTarget.Add(damagedEntity);
			foreach (TargetAnimation targetAnimation in targetAnimations) {
				targetAnimation.targets.Add(damagedEntity);
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (started)
		{

			// Runs on the first started frame only, because lightState then becomes false. For
			// example, intensity 1.0 becomes 0.25 with a difference of 0.75, while intensity 0.2
			// is left unchanged and needSwitchOn becomes false.
			if (lightState && turnOffTheLight && !fadeInStart)
			{
				startIntensity = globalLight.intensity;
				if (startIntensity >= 0.25f)
				{
					globalLight.intensity = 0.25f;
					intensityDiff = startIntensity - 0.25f;
					needSwitchOn = true;
				}
				else
				{
					needSwitchOn = false;
				}
				lightState = false;
			}

			ellapsedTime += Time.deltaTime;

			foreach (AnimationModel animation in animations) {

				if (ellapsedTime > animation.startTime && !startedAnimations.Contains(animation)) {
					startedAnimations.Add(animation);

					foreach (AnimationEntity entity in animation.prefabsToSpawn) {
						Transform transformForAnimation = null;
						// Only LAUNCHER and CELL_TARGETTED resolve to a single transform here;
						// CELL_TARGETTED uses this component's own transform, and the other types
						// take the per-entity branches below.
						switch (animation.targetType) {
							case AnimationModel.TargetType.LAUNCHER:
								transformForAnimation = source.transform;
								break;
							case AnimationModel.TargetType.CELL_TARGETTED:
								transformForAnimation = this.transform;
								break;
						}
						if (transformForAnimation != null) {
							SpawnAnimation(entity, transformForAnimation, animation.detachedFromLauncher, animation.relativeToWorld);
						}
						else {
							if (animation.targetType.Equals(AnimationModel.TargetType.HEALED)) {

								foreach (AnimatedEntity healed in healedAffected) {
									transformForAnimation = healed.transform;
									SpawnAnimation(entity, transformForAnimation, animation.detachedFromLauncher, animation.relativeToWorld);
								}
							}
							else if (animation.targetType.Equals(AnimationModel.TargetType.TARGET_PROJECTILE))
							{
								foreach (AnimatedEntity target in targets)
								{
									transformForAnimation = source.transform;
									// One projectile is spawned at the launcher for each target
									// and travels to that target over secondsForTrajectory.
									SpawnAnimation(entity, transformForAnimation, target.transform, animation.secondsForTrajectory, animation.detachedFromLauncher, animation.relativeToWorld);
								}
							}
							else {
								foreach (AnimatedEntity target in targets) 
								{
									transformForAnimation = target.transform;
									// This amounts to skipping the launcher only when
									// excludeLauncherFromTargetEvenIfTargetted is set.
									if ((animation.excludeLauncherFromTargetEvenIfTargetted && target != source) || !animation.excludeLauncherFromTargetEvenIfTargetted) {
										// With onlyOnDamagedEntity set, only the targets that were
										// also damaged get the effect.
										if ((animation.onlyOnDamagedEntity && damagedTarget.Contains(target)) || (!animation.onlyOnDamagedEntity)) {
											SpawnAnimation(entity, transformForAnimation, animation.detachedFromLauncher, animation.relativeToWorld);
										}
									}
								}
							}
						}
					}
				}
			}

			// While source is null, no source animation is started or marked, so none of them
			// fire.
			if (source != null) {
				foreach (SourceAnimation sourceAnimation in sourceAnimations) {
					if (ellapsedTime > sourceAnimation.startTime && !startedSourceAnimations.Contains(sourceAnimation)) {
						startedSourceAnimations.Add(sourceAnimation);
						// TRIGGER entries set an Animator trigger by name; every other type goes
						// through the entity's name mapping.
						if (sourceAnimation.animationType == AnimationTypeEnum.TRIGGER) {
							source.triggerAnimation(sourceAnimation.triggerName);
						}
						else {
							source.startAnimation(sourceAnimation.animationType);
						}
					}
				}
			}

			foreach (TargetAnimation targetAnimation in targetAnimations) {
				if (ellapsedTime > targetAnimation.startTime && !startedTargetAnimations.Contains(targetAnimation)) {
					startedTargetAnimations.Add(targetAnimation);
					foreach (AnimatedEntity target in targetAnimation.targets) {
						target.startAnimation(targetAnimation.animationType);
					}
				}
			}

			foreach (AnimationSound sound in sounds) {
				if (ellapsedTime > sound.startTime && !startedSounds.Contains(sound)) {
                    startedSounds.Add(sound);
                    SpellSoundManager.getInstance().PlaySound(sound.soundToPlay, sound.volume);
				}
			}

			foreach (TextAnimation text in textAnimations) {
				if (ellapsedTime > text.startTime && !startedTextAnimations.Contains(text)) {
					startedTextAnimations.Add(text);
				}
			}

			foreach (MovedEntityAnimation movedAnimation in movedEntityAnimations) {
				if (ellapsedTime > movedAnimation.startTime && !startedMovedEntityAnimations.Contains(movedAnimation)) {
					startedMovedEntityAnimations.Add(movedAnimation);
					// Each launcher move animation that fires is counted and handed to every
					// launcher movement entry as MovementInformation.
					if (movedAnimation.applyToEntityType == MovedEntityAnimationType.LAUNCHER) {
						launcherMoveAnimationCount++;
						foreach (CharacterLaunchSpellAction.MovedEntityData movedEntityData in movedLauncher) {
							movedEntityData.entity.setMovementInfo(new ModelEntity.MovementInformation(movedEntityData, movedAnimation));
						}
					}
					else if (movedAnimation.applyToEntityType == MovedEntityAnimationType.TARGET) {
						// Target moves work the same way, using movedTargets.
						targetMoveAnimationCount++;
						foreach (CharacterLaunchSpellAction.MovedEntityData movedEntityData in movedTargets) {
							movedEntityData.entity.setMovementInfo(new ModelEntity.MovementInformation(movedEntityData, movedAnimation));
						}
					}
				}
			}

			// Without a CameraShaking component in the scene, no shakes or camera moves happen.
			if (cameraShaking != null) {

				foreach (CameraShakeAnimation shake in shakes) {
					if (ellapsedTime > shake.startTime && !startedShakes.Contains(shake)) {
						startedShakes.Add(shake);
						StartCoroutine(cameraShaking.Shake(shake.duration, shake.magnitude));
					}
				}

                foreach (CameraMovingAnimation camera in cameras)
				{
					if (ellapsedTime > camera.startTime && !startedCameras.Contains(camera))
					{
						startedCameras.Add(camera);
                        StartCoroutine(cameraShaking.Move(source, camera.duration, camera.destCoordOffset, camera.destRot, false));
					}
				}

                // The return position is captured when the first static move fires, whatever its
                // place in the list.
                foreach (CameraMovingAnimation camera in camerasStatic)
                {
                    if (ellapsedTime > camera.startTime && !startedCamerasStatic.Contains(camera))
                    {
                        startedCamerasStatic.Add(camera);
                        // A count of 1 means this is the first static move to fire. The camera
                        // target position is recorded before the move starts, so it can be
                        // returned to later.
                        if (startedCamerasStatic.Count == 1)
						{
                            initialCameraPosition = cameraShaking.getCameraTargetPosition();
                        }
                        // initCamera moves back to the recorded position with zero rotation
                        // instead of using this entry's offset and rotation.
                        if (camera.initCamera) {
                            StartCoroutine(cameraShaking.MoveStatic(source, initialCameraPosition, new Vector3(0, 0, 0), false, orientation, false));
                        }
						else
						{
                            StartCoroutine(cameraShaking.MoveStatic(source, camera.destCoordOffset, camera.destRot, camera.faceOrientation, orientation, true));
                        }
                    }
                }
            }

			// Starts the fade back once turnOnTheLightTime is reached, but only after the light
			// has been dimmed.
			if (!lightState && turnOffTheLight && ellapsedTime >= turnOnTheLightTime) {
				lightState = true;
				fadeInStart = true;
			}
			if (fadeInStart && !fadeInEnd)
			{
				if (needSwitchOn)
				{
					if (globalLight.intensity < startIntensity)
					{
						// Raises the intensity by twice the dimmed amount per second, so the fade
						// takes about half a second; with a difference of 0.75 it climbs 1.5 per
						// second from 0.25 to 1.0.
						globalLight.intensity = globalLight.intensity + intensityDiff * 2.0f * Time.deltaTime;
						if (globalLight.intensity >= startIntensity)
						{
							// The last step may overshoot, so the intensity is set to the exact
							// starting value and the fade ends.
							globalLight.intensity = startIntensity;
							fadeInEnd = true;
						}
					}
				}
				else
				{
					fadeInEnd = true;
				}
			}


			// These return moves start once, when TotalDuration is reached: the block below then
			// sets positionChangedNotified. Without a CameraShaking component there is none.
			if (ellapsedTime >= TotalDuration && !positionChangedNotified && cameraShaking != null && cameras.Count > 0)
			{
                // Only one return move is made: the regular camera list takes priority, and the
                // static return runs only when there are no regular camera entries.
                StartCoroutine(cameraShaking.Move(source, 1.0f, initialCameraPosition, new Vector3(0,0,0), true));
            }
			else if (ellapsedTime >= TotalDuration && !positionChangedNotified && cameraShaking != null && camerasStatic.Count > 0)
            {
                StartCoroutine(cameraShaking.MoveStatic(source, initialCameraPosition, new Vector3(0, 0, 0), false, orientation, false));
            }

            if (ellapsedTime >= TotalDuration)
			{
				// When no target move animation fired, the new target coordinates are written
				// directly and a position change is reported.
				if (targetMoveAnimationCount == 0 && !positionChangedNotified)
				{
					movedTargets.ForEach(x =>
					{
						x.entity.setX(x.newX);
						x.entity.setY(x.newY);
						x.entity.notifyPositionChanged(true);
					});
				}
				if (launcherMoveAnimationCount == 0 && !positionChangedNotified)
				{
					movedLauncher.ForEach(x =>
					{
						x.entity.setX(x.newX);
						x.entity.setY(x.newY);
						x.entity.notifyPositionChanged(true);
					});
				}
				// Set even when neither list was written, so this end step and the camera return
				// both run only once.
				positionChangedNotified = true;
			}
		}
	}

	private static void calculateTrajectory() {

	}

	private void SpawnAnimation(AnimationEntity entity, Transform positionForAnimation, bool detachedFromParent, bool relativeToWorld) {

        // The prefab is instantiated as a child of the given transform, so it follows that
        // transform unless it is detached below.
        var animationGameObject = Instantiate(entity.prefabToSpawn, positionForAnimation);
        if (!relativeToWorld)
        {
            // Without relativeToWorld, the offset is applied along the spawned object's own axes;
            // with it, the offset is added in world axes.
            animationGameObject.transform.Translate(entity.offset, Space.Self);
        }
        else
        {
            animationGameObject.transform.position += entity.offset;
        }

        animationGameObject.transform.localScale = entity.scale;
        // Every spawned effect is destroyed after 30 seconds.
        Object.Destroy(animationGameObject, 30f);
		if (detachedFromParent) {
			// Reparents the effect to its parent's parent so it no longer follows the anchor; when
			// the anchor has no parent, the effect moves to the scene root.
			animationGameObject.transform.parent = animationGameObject.transform.parent.parent;
		}
	}

	private void SpawnAnimation(AnimationEntity entity, Transform positionForAnimation, Transform posDest, float seconds, bool detachedFromParent, bool relativeToWorld)
	{ 
		Vector3 source = positionForAnimation.position + entity.offset;
		Vector3 dest = posDest.position + entity.offset;

        var animationGameObject = Instantiate(entity.prefabToSpawn, positionForAnimation);
        if (!relativeToWorld)
        {
            animationGameObject.transform.Translate(entity.offset, Space.Self);
        }
        else
        {
            animationGameObject.transform.position += entity.offset;
        }

        animationGameObject.transform.localScale = entity.scale;
		// The flight starts at the spawned object's position after the offset and ends at the
		// target's position with no offset.
		source = animationGameObject.transform.position;
		dest = posDest.position;
		// The prefab must carry a SpellTrajectoryAnimation, which moves it along this path.
		animationGameObject.GetComponent<SpellTrajectoryAnimation>().setTrajectory(source, dest, seconds);
		Object.Destroy(animationGameObject, 30f);
		if (detachedFromParent)
		{
			animationGameObject.transform.parent = animationGameObject.transform.parent.parent;
		}
	}
}
