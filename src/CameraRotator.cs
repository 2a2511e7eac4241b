/*
 * Drives a timed sequence from scene start: it quits after 34 seconds, switches the fractal to its
 * second colour set and restarts it after timeUntilColorChange, and creates the vortex once after
 * timeUntilVoxels. After the colour switch, or if startAtall is already set, every timerLegacy
 * seconds it picks a random z speed of alternating sign. Each frame it eases the camera, audio
 * pitch, skull and jaw toward targets derived from that speed. skullArrived gates the spin, the
 * tilt and the skull pulse.
 */
using UnityEngine;

public class CameraRotator : MonoBehaviour {

	public float jawSpeed = 4;

	public float timerLegacy = 1.337f;
	public float speed = 7;
	public Transform skull;
	private Quaternion rotationSlerp = Quaternion.identity;
	private Vector3 speedVector = Vector3.zero;
	private Vector3 positionLerp = Vector3.zero;
	private Vector3 skullLerp = Vector3.zero;
	private bool skullArrived;
	public Transform skullJaw;
	public Vector3 skullJawLerp;

	private Quaternion originalLocalRotationSkull = Quaternion.identity;
	private Quaternion skullTilt = Quaternion.identity;

	public float jawTimerLegacy = .01337f;

	private float jawTimer;
	public float timeUntilColorChange = 7;
	public float timeUntilVoxels = 16;
	public bool startAtall;
	private bool initedColorsOnFractal;
	private bool initedVoxels;

	private float timeUntilEnd = 34;
	private bool ended;

	private float currentPitch = 1;

	/// <summary>
	/// Flips on each tick so the random z speed alternates between positive and negative.
	/// </summary>
	private bool skulldir;

	void Start () {
		_transform = transform;
		skullLerp = new Vector3(0, 0, 3);
		skullJawLerp = skullJaw.localPosition;
	}

	private bool jawDir;
	public float timer;

	private Transform _transform;

	void Update () {
		timeUntilEnd -= Time.deltaTime;
		timeUntilColorChange -= Time.deltaTime;
		timeUntilVoxels -= Time.deltaTime;
		// The flag keeps Quit from being called again on later frames.
		if(timeUntilEnd < 0 && !ended){
			Application.Quit();
			ended = true;
		}

		if(timeUntilVoxels < 0){
			if(!initedVoxels){
				FlakePixelFractal.instance.CreateVortex();
			}
			initedVoxels = true;
		}

		if(timeUntilColorChange < 0){
			startAtall = true;

			if(!initedColorsOnFractal){
				FlakePixelFractal.instance.backgroundColor = FlakePixelFractal.instance.backgroundColor2;
				FlakePixelFractal.instance.detailColorMin = FlakePixelFractal.instance.detailColorMin2;
				FlakePixelFractal.instance.detailColorMax = FlakePixelFractal.instance.detailColorMax2;
				FlakePixelFractal.instance.Restart();
				skullArrived = true;
				initedColorsOnFractal = true;
			}
		}
		if(startAtall){
		timer -= Time.deltaTime;

		jawTimer -= Time.deltaTime;

		// The jaw target flips between 0.07 above and 0.07 below zero every jawTimerLegacy
		// seconds, and the jaw eases toward it further down, giving a repeated open-close motion.
		if (jawTimer < 0)
		{
			jawTimer = jawTimerLegacy;
			if (jawDir)
			{
				skullJawLerp = new Vector3(0,.07f,0);
			}
			else
			{
				skullJawLerp = new Vector3(0, -.07f, 0);
			}
			jawDir = !jawDir;
		}

		if (timer < 0)
		{
			timer = timerLegacy;
			rotationSlerp = Quaternion.Euler(new Vector3(Random.Range(-360f, 360f), Random.Range(-360f, 360f), Random.Range(-360f, 360f)));
			speedVector = new Vector3(0, 0, Random.Range(-10f, 10f));

			if (skulldir)
			{
				// Clamping forces the sign: a roll of -4 becomes 1 here, and a roll of 4 becomes
				// -1 in the other branch.
				speedVector.z = Mathf.Clamp(speedVector.z, 1, 7);
				if (skullArrived)
				{
					skullTilt = Quaternion.Euler(0, 0, -20);
				}
			}
			else
			{
				speedVector.z = Mathf.Clamp(speedVector.z, -7, -1);
				if (skullArrived) {
					skullTilt = Quaternion.Euler(0, 0, 20);
				}
			}
			skull.localRotation = skullTilt;
			positionLerp = new Vector3(0, 0, Random.Range(-100f, 100f));

			// Pitch works out to |z| / 8 with a floor of 0.25: z of 4 gives 0.5, and z of 1 gives
			// 0.125, which is raised to 0.25.
			float p = speedVector.z*10;
			if (p < 0)
			{
					p *= -1;
			}
			p *= .1f;
			p /= 8;
			if (p < .25f)
			{
					p = .25f;
			}

			if (p > 1)
			{
					p = 1;
			}
			currentPitch = p;
			skulldir = !skulldir;

			if (skullArrived)
			{
				// Snapping the skull forward on each tick, then easing it back toward z 3 at the
				// slower unscaled rate below, produces a pulse.
				skull.localPosition = new Vector3(0, 0, 1);
			}
		}

		FlakePixelFractal.instance.mainAudioSource.pitch = Mathf.Lerp(FlakePixelFractal.instance.mainAudioSource.pitch, currentPitch, Time.smoothDeltaTime * 7);

		if (skullArrived)
		{
			_transform.Rotate(speedVector * speed);
		}
		// The camera drifts toward -10 times the speed vector, so a z speed of 4 pulls it toward z
		// -40.
		_transform.position = Vector3.Lerp(_transform.position, speedVector * -10, Time.smoothDeltaTime * speed);

		if (!skullArrived)
		{
			skull.localPosition = Vector3.Lerp(skull.localPosition, skullLerp, Time.smoothDeltaTime * speed);
			// Arrival is declared once the skull's z falls below 3.5, half a unit short of its
			// target of 3.
			if (skull.localPosition.z < 3.5f)
			{
				skullArrived = true;
			}
		}
		else
		{
			skull.localPosition = Vector3.Lerp(skull.localPosition, skullLerp, Time.smoothDeltaTime);
		}
		skull.localRotation = Quaternion.Slerp(skull.localRotation, Quaternion.identity, Time.smoothDeltaTime * (speed * 2));
		skullJaw.localPosition = Vector3.Lerp(skullJaw.localPosition, skullJawLerp, Time.smoothDeltaTime * jawSpeed);
		}
	}
}
