/*
 * Runs a level of a scrolling space shooter: it raises a difficulty value over time, keeps a queue
 * of enemy patterns for each pattern layer, and runs coroutines that pull patterns from those
 * queues and spawn pooled objects ahead of the player. Two modes alternate. Enemy mode refills
 * every layer's queue each frame and drops entrance portals as difficulty rises. Asteroid mode
 * refills only the asteroid and turret layers and drops exit portals. The transition methods stop
 * all running coroutines before starting the ones for the new mode, and SetLevelStatus(Play)
 * restarts the enemy, mine, mothership and pickup generators.
 */
using System;
using System.Collections;
using UnityEngine;
using Random=UnityEngine.Random;
                    
public class LevelController : MonoBehaviour {
	
	// Enum Declarations //
	public enum LevelStatuses { Intro = 0, Play, End };
	
	public enum LevelMode { EnemyPlayField, AsteroidAttack };
	// Class Definitions //
	[Serializable]
	public class SpawnType
	{
		/// <summary>
		/// Seconds that GenerateForLayer waits after spawning this entry before it spawns the
		/// pattern's next entry.
		/// </summary>
		public float DelayNextSpawnBy = 0f;
		/// <summary>
		/// Offset from the player's position that is passed to the spawned object through
		/// SetStartPosition; with RandomizeStartPosition its x and y act as half-widths of a random
		/// range.
		/// </summary>
		public Vector3 IntroStartPosition = Vector3.zero;
		/// <summary>
		/// Offset from the player's position where the pooled object is placed; a z between 120 and
		/// 130 is rewritten to 100 the first time it is spawned.
		/// </summary>
		public Vector3 IntroEndPosition = Vector3.zero;
		public Vector3 StartingRotationEuler = Vector3.zero;
		public bool RandomizeStartPosition;
		public ObjectPool.PoolableObjectType PoolableObjectType;
	}
	
	[Serializable]
    public class EnemyPattern
	{
		/// <summary>
		/// PatternLayerMax is a count sentinel: its integer value sizes the per-layer queue array,
		/// so new layers must go before it.
		/// </summary>
		public enum PatternLayer { EnemyFighterLayer, MineDropperLayer, MotherShipLayer, BonusLayer, AsteroidLayer, TurretLayer, PatternLayerMax };
		public PatternLayer Layer;
		public float PatternCooldown;
        /// <summary>
        /// A pattern qualifies for refilling only while LevelDifficulty lies within MinDifficulty
        /// to MaxDifficulty inclusive.
        /// </summary>
        public float MinDifficulty;
        public float MaxDifficulty;
        /// <summary>
        /// Seconds GenerateForLayer waits after the pattern's last spawn before it dequeues the
        /// next pattern.
        /// </summary>
        public float DelayNextPattern;
		public SpawnType[] SpawnTypes;
	}
	
	// Class Members //
	private const int PatternMax = (int)EnemyPattern.PatternLayer.PatternLayerMax;
	
	/// <summary>
	/// Pickups arrive at random intervals between this value and twice it, so the default gives 0.5
	/// to 1.0 seconds.
	/// </summary>
	public float ItemDelayMax = 0.5f;
	public SpawnType[] EnemiesFromBehind;
	public Transform[] EnemiesFromTheSide;
	public Transform[] ObstacleItems;
	public Transform[] PickupItems;
    
	private int _enemyDelay = 0;
    public int EnemyPatternPerDifficulty = 5;      // How many patterns of enemies of the same difficulty do we queue?
	
	/// <summary>
	/// Seconds a generator sleeps when its layer's queue is empty before checking again.
	/// </summary>
	public float EnemyPatternQueueEmptyCooldown = 2f;
	private GameObject _player = null;

	public LevelMode CurrentLevelMode = LevelMode.EnemyPlayField;
	public LevelStatuses CurrentStatus = LevelStatuses.Intro;
	public EnemyPattern[] EnemyPatterns;
	
    // Level Difficulty Settings //
	public float LevelDifficulty = 0.0f;
	/// <summary>
	/// Countdown in seconds to the next difficulty step; IncrementDifficulty reduces it each frame
	/// and resets it to LevelDifficultyTimeIncrement.
	/// </summary>
	private float _levelDifficultyIncrementTime;
	public float LevelDifficultyMax = 2.0f;
	public float LevelDifficultyIncrement = 0.1f;
    public float LevelDifficultyTimeIncrement = 15f;
	
	
	// Enemy queuing
	private NativeArrayQueue<EnemyPattern>[] _patternQueue;
	/// <summary>
	/// Scratch buffer that RefillEnemyPatternQueue reuses to collect the patterns that qualify for
	/// one layer.
	/// </summary>
	private EnemyPattern[] _tempStorage;
	
	// 3 skyboxes for animated effect
	public Material SkyboxUniverse1;
	public Material SkyboxUniverse2;
	public Material SkyboxUniverseFadeMaterial;
	public Transform Platform1;
	public Transform Platform2;
	public Transform Platform3;
	public MeshRenderer Platform1Renderer;
	public MeshRenderer Platform2Renderer;
	public MeshRenderer Platform3Renderer;
	
	public Transform Platform1Alien;
	public Transform Platform2Alien;
	public Transform Platform3Alien;
	public MeshRenderer[] Platform1AlienRendererChildren;
	public MeshRenderer[] Platform2AlienRendererChildren;
	public MeshRenderer[] Platform3AlienRendererChildren;
	
	// Objects spawned based on time
    public float PortalEveryDifficulty = 0.5f;
	public Transform Portal;
    /// <summary>
    /// Difficulty threshold for the next entrance portal; it advances by PortalEveryDifficulty
    /// after each spawn, so the defaults give a portal once difficulty passes 0.5 and the next once
    /// it passes 1.0.
    /// </summary>
    public float NextPortal = 0.5f;
	
	// UI
	private GUInterface _interface;
	private	bool _portalSpawned = false;
	
	private PlayerControls _playerControls;
	
	// Methods //

	// Use this for initialization
	private void Start () {	
		// Difficulty starts at one increment, not zero, so patterns with MinDifficulty 0.1 qualify
		// from the first frame.
		LevelDifficulty               = LevelDifficultyIncrement;
		_levelDifficultyIncrementTime = LevelDifficultyTimeIncrement;
		CurrentStatus                 = LevelStatuses.Intro;

        // One queue per layer, indexed by the layer's integer value.
        _patternQueue = new NativeArrayQueue<EnemyPattern>[PatternMax];
        for (int i = 0; i < PatternMax; i++)
            _patternQueue[i] = new NativeArrayQueue<EnemyPattern>(5);

        _tempStorage = new EnemyPattern[50];

        RenderSettings.skybox = SkyboxUniverse1;

        // The child renderer arrays are gathered here and replace whatever was assigned in the
        // inspector.
        Platform1AlienRendererChildren = Platform1Alien.gameObject.GetComponentsInChildren<MeshRenderer>();
        Platform2AlienRendererChildren = Platform2Alien.gameObject.GetComponentsInChildren<MeshRenderer>();
        Platform3AlienRendererChildren = Platform3Alien.gameObject.GetComponentsInChildren<MeshRenderer>();
        
        ToggleEnableForGroup(Platform1AlienRendererChildren, false);
        ToggleEnableForGroup(Platform2AlienRendererChildren, false);
        ToggleEnableForGroup(Platform3AlienRendererChildren, false);

        Platform1Renderer = Platform1.gameObject.GetComponentInChildren<MeshRenderer>();
        Platform2Renderer = Platform2.gameObject.GetComponentInChildren<MeshRenderer>();
        Platform3Renderer = Platform3.gameObject.GetComponentInChildren<MeshRenderer>();
		
		_interface = GetComponent<GUInterface>();		
	}
    private void ToggleEnableForGroup(MeshRenderer[] renderers, bool enable)
    {
        for(int i = 0; i < renderers.Length;i++)
        {
            renderers[i].enabled = enable;
        }
    }
	// Update is called once per frame
	private void Update () {
		// The player is looked up by name each frame until found, because spawning code reads its
		// position through _playerControls.
		if (_player == null)
		{
			_player = GameObject.Find("Player");
			if (_player != null)
			{
				_playerControls = _player.GetComponent<PlayerControls>();
			}
		}
		
		if (CurrentLevelMode == LevelMode.EnemyPlayField)
		{
			// Runs every frame in enemy mode; it advances difficulty and also refills every empty
			// layer queue.
			IncrementDifficulty();
			
			// Spawn a new portal every PortalEveryDifficulty difficulty
			if (LevelDifficulty > NextPortal)
			{
				var nextPortal = Instantiate(Portal, new Vector3(UnityEngine.Random.Range(-15f, 15f), 0f, 50f) + _playerControls.GetPlayerPositionZ(), Quaternion.identity) as Transform;
				
				var portal = nextPortal.GetComponent<Portal>();
				portal.TypeOfPortal = global::Portal.PortalType.Entrance;
				
				NextPortal += PortalEveryDifficulty;
			}
		}
		else // ASTEROID MODE
		{			
			// In asteroid mode only these two layers are refilled, so fighter, mine and mothership
			// queues drain and are not refilled.
			if (!_patternQueue[(int)EnemyPattern.PatternLayer.AsteroidLayer].HasItems())
				RefillEnemyPatternQueue(EnemyPattern.PatternLayer.AsteroidLayer);
			if (!_patternQueue[(int)EnemyPattern.PatternLayer.TurretLayer].HasItems())
				RefillEnemyPatternQueue(EnemyPattern.PatternLayer.TurretLayer);
		}
	}

	
	/// <summary>
	/// Switches to asteroid mode: it stops every coroutine, including the enemy generators and any
	/// running transition, then starts the alien-platform transition, asteroid and turret
	/// generators 0.5 s in, and the exit-portal loop.
	/// </summary>
	public void BeginTransitionToAsteroidMode()
	{
		// crash forces sudden transition without queering up new enemies
		if (_playerControls.Health <= 0)
			return;

		StopAllCoroutines();
		StartCoroutine(AsteroidMode());
		
		StartCoroutine(GenerateForLayer(EnemyPattern.PatternLayer.AsteroidLayer, 0.5f));	
		StartCoroutine(GenerateForLayer(EnemyPattern.PatternLayer.TurretLayer, 0.5f));
		StartCoroutine(GenerateAsteroidExits());
		CurrentLevelMode = LevelMode.AsteroidAttack;
	}
	
	/// <summary>
	/// After 10 seconds, spawns an exit portal with a random value of 2 to 4 every 5 to 10 seconds
	/// until coroutines are stopped, since the loop flag is never set.
	/// </summary>
	IEnumerator GenerateAsteroidExits()
	{
		yield return StartCoroutine(WaitAndDelay(10));
		
		var done = false;
		
		while (!done)
		{
			var nextPortal = Instantiate(Portal, new Vector3(UnityEngine.Random.Range(-15f, 15f), 0f, 50f) + _playerControls.GetPlayerPositionZ(), Quaternion.identity) as Transform;
			var portal = nextPortal.GetComponent<Portal>();
			portal.TypeOfPortal = global::Portal.PortalType.Exit;
			portal.SetValue(UnityEngine.Random.Range(2, 5));
			
			yield return StartCoroutine(WaitAndDelay(UnityEngine.Random.Range(5f, 10f)));
		}
	}
	
	/// <summary>
	/// Returns to enemy mode: it awards the bonus, stops every coroutine, and schedules every
	/// tagged portal for destruction before EnemyMode restores the normal platforms and, once its
	/// flicker ends, restarts the generators through SetLevelStatus.
	/// </summary>
	public void BeginTransitionToEnemyMode(int bonus)
	{
        // crash forces sudden transition without queering up new enemies
        if (_playerControls.Health <= 0)
        {
            return;
        }

		_interface.GiveBonus(bonus);
		
		StopAllCoroutines();
		GameObject[] portals = GameObject.FindGameObjectsWithTag("Portal");
		for (int oc = 0; oc < portals.Length; oc++)
        {
            Destroy(portals[oc].gameObject, 0.01f);		
        }
		StartCoroutine(EnemyMode());
		CurrentLevelMode = LevelMode.EnemyPlayField;
	}

	
	// Coroutine to flicker back and forth between the two skyboxes, then settle on the enemy skybox
	public IEnumerator EnemyMode () 
	{
		Platform1Renderer.enabled = true;
		Platform2Renderer.enabled = true;
		Platform3Renderer.enabled = true;
		
        // Each platform gets its own random drop, so the three end at different heights.
        Platform1.Translate(0, -Random.Range(10, 30), 0);
        Platform2.Translate(0, -Random.Range(10, 30), 0);
        Platform3.Translate(0, -Random.Range(10, 30), 0);

        Platform1Alien.GetComponentInChildren<MeshExploder>().Explode();
        Platform2Alien.GetComponentInChildren<MeshExploder>().Explode();
        Platform3Alien.GetComponentInChildren<MeshExploder>().Explode();

        ToggleEnableForGroup(Platform1AlienRendererChildren, false);
        ToggleEnableForGroup(Platform2AlienRendererChildren, false);
        ToggleEnableForGroup(Platform3AlienRendererChildren, false);
		
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Portal");
        for (int i=0;i<objects.Length;i++)
		{
			Destroy(objects[i].gameObject, 0.01f);		
		}		
		
		int transitionChanges = 10;
		
		var switchs = false;
		while (transitionChanges > 0)
		{
			switchs = !switchs;
			RenderSettings.skybox = switchs ? SkyboxUniverse1 : SkyboxUniverse2;
			yield return StartCoroutine(WaitAndDelay(UnityEngine.Random.value * 0.05f));
			transitionChanges--;
		}
		
		RenderSettings.skybox = SkyboxUniverse1;

		// Setting Play here restarts the enemy and pickup generators that the transition stopped.
		SetLevelStatus(LevelStatuses.Play);
	}
	
	/// <summary>
	/// Mirror of EnemyMode: it shows and lowers the alien platforms, explodes and hides the normal
	/// ones, then flickers 25 times and settles on the second skybox.
	/// </summary>
	public IEnumerator AsteroidMode () 
	{
        ToggleEnableForGroup(Platform1AlienRendererChildren, true);
        ToggleEnableForGroup(Platform2AlienRendererChildren, true);
        ToggleEnableForGroup(Platform3AlienRendererChildren, true);
        Platform1Alien.Translate(0, -Random.Range(10, 30), 0);
        Platform2Alien.Translate(0, -Random.Range(10, 30), 0);
        Platform3Alien.Translate(0, -Random.Range(10, 30), 0);

        Platform1.GetComponentInChildren<MeshExploder>().Explode();
        Platform2.GetComponentInChildren<MeshExploder>().Explode();
        Platform3.GetComponentInChildren<MeshExploder>().Explode();

        Platform1Renderer.enabled = false;
		Platform2Renderer.enabled = false;
		Platform3Renderer.enabled = false;
		
		int transitionChanges = 25;
		
		var switchs = false;
		while (transitionChanges > 0)
		{
			switchs = !switchs;
			RenderSettings.skybox = switchs ? SkyboxUniverse1 : SkyboxUniverse2;
			yield return StartCoroutine(WaitAndDelay(UnityEngine.Random.value * 0.05f));
			transitionChanges--;
		}
		
		RenderSettings.skybox = SkyboxUniverse2;
	}
	
	/// <summary>
	/// Once the countdown goes below zero it adds one increment and caps the result at the maximum;
	/// with the defaults, 0.1 every 15 s reaches 2.0 after about 19 steps.
	/// </summary>
	public void IncrementDifficulty()
	{
        if (_levelDifficultyIncrementTime < 0f)
        {
            _levelDifficultyIncrementTime = LevelDifficultyTimeIncrement;
            LevelDifficulty += LevelDifficultyIncrement;

            if (LevelDifficulty > LevelDifficultyMax)
            {
                LevelDifficulty = LevelDifficultyMax;
            }
        }
        // Refilling here means queues are reloaded at the current difficulty every frame, not only
        // when difficulty steps.
        RefillAllQueues();
        _levelDifficultyIncrementTime -= Time.deltaTime;
	}

	
	// Check queues, if we're missing enemies in a layer, reload them
	private void RefillAllQueues()
	{
		for (int pIndex = 0; pIndex < PatternMax; pIndex++)
		{
			if (!_patternQueue[pIndex].HasItems())
				RefillEnemyPatternQueue((EnemyPattern.PatternLayer)pIndex);
		}
	}
	
	/// <summary>
	/// Collects every pattern of this layer whose difficulty range contains the current difficulty,
	/// then enqueues EnemyPatternPerDifficulty random picks from them. Picks can repeat, so with 2
	/// qualifying patterns and the default 5, the queue may hold the same pattern five times. With
	/// no qualifying pattern nothing is enqueued and the layer's generator keeps sleeping.
	/// </summary>
	private void RefillEnemyPatternQueue(EnemyPattern.PatternLayer layer)
	{
		var count = 0;
		
		for (var i = 0; i < EnemyPatterns.Length; i++)
		{
			var pattern = EnemyPatterns[i];
			
			if (pattern.Layer != layer)
				continue;
			
			if (pattern.MinDifficulty <= LevelDifficulty && pattern.MaxDifficulty >= LevelDifficulty)
			{
				_tempStorage[count] = pattern;
				count ++;
			}
		}
		
		if (count > 0)
		{
			for (var i = 0; i < EnemyPatternPerDifficulty; i++)
			{
	            // The int overload gives an index from 0 to count - 1, so only entries written in
	            // this call are read, never older leftovers in the buffer.
	            var location = UnityEngine.Random.Range(0, count);
	            if (_tempStorage[location] != null)
	                _patternQueue[(int)layer].Enqueue(_tempStorage[location]);
			}
		}
	}
	
	/// <summary>
	/// Entering Play starts three layer generators with staggered delays of 0.1, 8 and 25 seconds
	/// plus the pickup generator; entering End starts the scene change.
	/// </summary>
	public void SetLevelStatus(LevelStatuses nextStatus)
	{
        CurrentStatus = nextStatus;

        if (CurrentStatus == LevelStatuses.Play)
        {
            StartCoroutine(GenerateForLayer(EnemyPattern.PatternLayer.EnemyFighterLayer, 0.1f));			
            StartCoroutine(GenerateForLayer(EnemyPattern.PatternLayer.MineDropperLayer, 8f));			
            StartCoroutine(GenerateForLayer(EnemyPattern.PatternLayer.MotherShipLayer, 25f));

            StartCoroutine(CreatePickupItem());
        }

        if (CurrentStatus == LevelStatuses.End)
        {
            StartCoroutine(EndLevel());
        }		
	}
	
	/// <summary>
	/// Loops while status is Play: it dequeues one pattern, spawns each of its entries in order
	/// with their delays, then waits the pattern delay. The queue reference is taken once after the
	/// start delay, so the loop keeps reading that queue object.
	/// </summary>
	public IEnumerator GenerateForLayer(EnemyPattern.PatternLayer layer, float startDelay)
	{
		// Wait before initializing
		yield return StartCoroutine(WaitAndDelay(startDelay));

		var patternQueue = _patternQueue[(int)layer];

		while(CurrentStatus == LevelStatuses.Play)
		{
			if (patternQueue.HasItems())
			{
	            EnemyPattern nextPattern = patternQueue.Dequeue();
				
	            int amount = nextPattern.SpawnTypes.Length;
	            for (int i = 0; i < amount; i++)
	            {
					var spawnType = nextPattern.SpawnTypes[i];
					
					// Rotations with a near-zero Euler vector use identity.
					Quaternion rotation = (spawnType.StartingRotationEuler.magnitude > 0.01f)
		                ? Quaternion.Euler(spawnType.StartingRotationEuler)
		                : Quaternion.identity;
					
					// Enemies ending in the 120-130 zone stopped their approach, so pull them back to 100
					if ((spawnType.IntroEndPosition.z < (100f + 30f)) && (spawnType.IntroEndPosition.z > (100f + 20f)))
						spawnType.IntroEndPosition.z = 100f;

                    // The object is placed at its end position first; SetStartPosition then gives
                    // it the point it will appear from.
                    var newObject = ObjectPool.instance.GetObjectForType(spawnType.PoolableObjectType, spawnType.IntroEndPosition + _playerControls.GetPlayerPositionZ(), rotation);
						
                    if(spawnType.RandomizeStartPosition)
                    {
						Vector3 temp = spawnType.IntroStartPosition + _playerControls.GetPlayerPositionZ();
						temp.x = Random.Range( -spawnType.IntroStartPosition.x , spawnType.IntroStartPosition.x );
						temp.y = Random.Range( -spawnType.IntroStartPosition.y , spawnType.IntroStartPosition.y );
						temp.z += Random.Range( -spawnType.IntroStartPosition.y , spawnType.IntroStartPosition.y );
						
						newObject.SendMessage("SetStartPosition", temp);									
                    }
                    else
                    {
                        newObject.SendMessage("SetStartPosition", spawnType.IntroStartPosition + _playerControls.GetPlayerPositionZ());									
                    }

					yield return StartCoroutine(WaitAndDelay(spawnType.DelayNextSpawnBy));
	            }
	
	            yield return StartCoroutine(WaitAndDelay(nextPattern.DelayNextPattern));
			}
			else
			{
	            yield return StartCoroutine(WaitAndDelay(EnemyPatternQueueEmptyCooldown));
			}
		}
	}

    /// <summary>
    /// Spawns pickups at x = XPosition, 100 units ahead of the player, in bursts. Mode 1 alternates
    /// sides by flipping fPos, and mode 0 keeps x fixed. After each burst a new x, burst length and
    /// mode are drawn, followed by a 2 to 4 second pause. The first burst has one item because
    /// nCurrentMax starts at 0.
    /// </summary>
    public IEnumerator CreatePickupItem()
    {
		float XPosition = 0f;
		
		int nStarCount = 0;
		int nCurrentMax = 0;
		
		int nGenMode = 0; // 0 = center gen, 1 = one-after the other, 2 = all to same side
		float fPos = 1f;
		
		
        while (CurrentStatus == LevelStatuses.Play)
        {
            var ItemDelay = UnityEngine.Random.Range(ItemDelayMax, ItemDelayMax*2.0f);
            yield return StartCoroutine(WaitAndDelay(ItemDelay));
            
			Instantiate(PickupItems[0], new Vector3(XPosition, 0f, 100) + _playerControls.GetPlayerPositionZ(), Quaternion.Euler(0f, 180f, 0f));
            
			if (nGenMode == 1)
			{
				XPosition += fPos;
				fPos *= -1;
			}
			
			if (nGenMode == 2)
			{
				XPosition += fPos;
			}
			
			nStarCount++;
			
			if (nStarCount > nCurrentMax)
			{
				float LarPos = XPosition + 3f;
				// The range widens by 3 beyond the current x; for example XPosition 2 gives LarPos
				// 5 and a new x between -5 and 5.
				XPosition = UnityEngine.Random.Range(-LarPos, LarPos);
				nStarCount = 0;
				// The int overload excludes the maximum, so bursts last 5 or 6 items: 4 or 5 plus
				// the item that pushes the count past it.
				nCurrentMax = UnityEngine.Random.Range(4, 6);
				// The int overload excludes 2, so only modes 0 and 1 are drawn here.
				nGenMode = UnityEngine.Random.Range(0, 2);	// 0 = center gen, 1 = one-after the other, pick max = 2 for all to same side type genertation
				fPos = UnityEngine.Random.Range(-1f, 1f);     // new position 
				
				yield return StartCoroutine(WaitAndDelay(UnityEngine.Random.Range(2.0f,4.0f)));
			}
			
			// Clamping happens after the new x is drawn, so pickups never spawn beyond 7 units
			// from center.
			if (XPosition > 7f)   { XPosition = 7f;  }
			if (XPosition < -7f)  { XPosition = -7f; }
        }
    }
	
	/// <summary>
	/// After 3 seconds it copies the score onto the TotalScore object, keeps that object alive
	/// across the scene load, and loads the End scene.
	/// </summary>
	public IEnumerator EndLevel()
	{
		yield return StartCoroutine(WaitAndDelay(3f));
		
		// this code moves the current register system into the total score object for passing between scenes.
		GameObject.Find("TotalScore").GetComponent<TotalScore>().TotalScoreCount = Camera.main.GetComponent<GUInterface>().GetScore();
		DontDestroyOnLoad(GameObject.Find("TotalScore"));
		
		Application.LoadLevel("End");
	}
	
	/// <summary>
	/// Callers use yield return StartCoroutine on this so the calling coroutine pauses for the
	/// given seconds.
	/// </summary>
	public IEnumerator WaitAndDelay(float waitTime)
	{
		// wait before initializing
		yield return new WaitForSeconds(waitTime);
	}
}
