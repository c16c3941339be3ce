using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A reel whose symbols sit on nodes around the X axis, or stacked when flat. Only queued slots
/// near the center carry sprites, taken from and returned to per-name pools.
/// </summary>
public class ReelGameObject : MonoBehaviour, IReelGameObject
{
    /// <summary>
    /// popped is true when at least one slot in the pop range held a name from popNameList.
    /// </summary>
    public delegate void ReelStopDelegate( int reelID, bool popped );

    public ReelStopDelegate reelStoppedCallback;

    #region Fields
    

    public int reelID;

    public int temp;     // # of symbols on the reel
    public int width;  // Width of the symbols
    public float radius;    // Radius of the reel
    public float circumference; // Circumference of the reel
    public float pixelVelocityToAngle; // Conversion factor from pixel velocity to reel angle
    public float curAngle; // Angle 
    public int height; // The actual height
    public float symbolHeight; // The height showing
    public int numVisibleSymbols; // The number of symbols visible at any time

    public bool flat = false;

    // The dynamically created Nodes
    public Transform[] reelNodes;

    // Sprite Dictionary
    Dictionary<string, List<SpriteGameObject>> stopSymbolDict;

    // Symbol Queue
    LastQ<WheelIndexStopIndex> wheelSymbolQ;

    // Sprite Manager
    public SpriteImageMgr spriteMgr;

    // Array of Sprite Names (Reel Stips)
    public string[] spriteArray;

    // Array of Sprite Weights (Reel Stips)
    public List<int[]> spriteWeightArray;

    // Symbol Animation
    public AnimationClip symbolAnim;
    public AnimationClip hiPaySymbolAnim;
    public AnimationClip popAnim;

    // Last Frame Animation
    public AnimationClip lastFrameAnim;

    // Spin and Stop Sound
    public AudioClip[] spinSounds;
    public AudioSource spinSource;
    public AudioClip stopSound;
    public AudioSource stopSource;
    public AudioClip spinUpSound;
    public AudioSource spinUpSource;
    public AudioSource popSource;
    public AudioClip popSound;
    public AudioSource symbolAnimSource;
    public AudioSource wildAnimSource;
    public bool[] symbolAnimLooping;
    public AudioClip[] symbolAnimClips;
    public AudioClip[] wildAnimClips;
    public AudioClip bonusSound;
    public AudioSource bonusSource;
    public AudioClip ambientSound;
    public AudioSource ambientSource;

    #endregion

    #region Internal State
    public enum EReelState
    {
        ERS_READY_FOR_SPIN,
        ERS_INIT,
        ERS_STOPPED,
        ERS_HITCHING,       // A quick back, used to give the reel a "snap" from stopped position
        ERS_SPINNING,
        ERS_SPINNING_UP,
        ERS_BOUNCING,
        ERS_WAIT,
        ERS_RESULTS,        // Wait stationary for results to be presented
        ERS_SPLICING,
        ERS_SPIN_TO_STOP,
    }

    // Spin State
    bool spinUp = false; // Reel needs to wait to turn on acceptSymToStop thanks to anticipation rig

    // Cheats
    int reelStripLengthCheat;

    // Spin real
    Vector3 velocity; // Mostly we just manipulate y
    float maxSpinVelocity;  // What is the maximum velocity (maybe multiple spin segments, so different max for each)
    float maxSpinVelocitySetting;
    Vector3 spinAcc; // Mostly just y
    Vector3 hitchAcc; // Mostly just y
    float hitchDistance;
    Vector3 hitchStartPos;
    float startLag;
    bool skillStop; //  skipped button, stop now!
    float curStartLag;
    float spinDuration;
    float spinDurationSecond; // allow two phase reel spin
    float spinDurationSetting;
    bool keepSpinning;
    float bounceTime; // How much time we have bounced
    float bounceTimeInit; // Initial state of bounce time (should be constant)
    public EReelState curState;

    // Target state
    int stopPositionIndex;
    WheelIndexStopIndex targetSym;

    // Current state
    WheelIndexStopIndex centerSym;
    WheelIndexStopIndex prevCenterSym;

    bool popOnStop; // bet on whether pop happens
    public int popStartIndex = -1;// Which spot to start checking for popping [-numVisibleSymbols until 0]
    public int popStopIndex = 1; // Which spot to stop checking for popping

    public List<AudioClip[]> symbolAnimSounds = new List<AudioClip[]>();
    List<string> popNameList = new List<string>();

    Dictionary<string, SymbolAnimationSetting> symbolAnimNameDict;

    int symbolsVisible = 3;
    public float visibleSymbolsScale = 1; // This allow visible synmbols hacks to work

    public float spinVelocityScalar = 1f;
    public float TIME_SCALE = 1f;

    Dictionary<string, ParticleSystem> symbolParticleDict = new Dictionary<string, ParticleSystem>();
    Dictionary<string, ParticleSystem> symbolParticleStopDict = new Dictionary<string, ParticleSystem>();

    /// <summary>
    /// Stop indices that block splicing while any of them is in the queue.
    /// </summary>
    HashSet<int> noSpliceZone = new HashSet<int>();
    #endregion

    #region Initialization
    // Create reel based on how many symbols you are giving it
    public void Init( int numSymbols, int numVisibleSymbols, SpriteGameObject referenceSprite, bool flat = false )
    {
        // Store the number of visible symbols
        this.numVisibleSymbols = numVisibleSymbols;
        this.flat = flat;

        reelNodes = new Transform[ numSymbols ];

        // Reset
        gameObject.transform.position = Vector3.zero;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        name = string.Empty;

        // Store off the height of a symbol
        symbolHeight = referenceSprite.height;

        // Formula to determine radius given # of symbols
        float theta = ( 360f / ( numSymbols * 2 ) ) * Mathf.Deg2Rad;
        float half = symbolHeight * 0.5f;
        // This reduces to half / tan(theta), the distance from the axis to the middle of a face.
        // Example: symbolHeight 100 and 10 symbols give half 50 and y ≈ 153.9.
        float y = Mathf.Sqrt( Mathf.Pow( half / Mathf.Sin( theta ), 2 ) - Mathf.Pow( half, 2 ) );

        // This equals half / sin(theta), the distance to a face's edges. With the numbers above
        // radius ≈ 161.8, and InitReel derives the circumference from it.
        radius = Mathf.Sqrt( half * half + y * y );

        // Used to move to the next location on the wheel
        float curTheta = 0;
        // Node q sits at -q × 360/numSymbols, e.g. node 2 of 10 at -72°.
        float deltaTheta = -( 360f / numSymbols ) * Mathf.Deg2Rad;

        // For each symbol
        for ( int q = 0; q < numSymbols; q++ )
        {
            // Position Vector for Each reel
            Vector3 pos = flat ? new Vector3( 0, 0, 1 ) : new Vector3( 0, Mathf.Sin( curTheta ), Mathf.Cos( curTheta ) );

            GameObject node = new GameObject();
            reelNodes[ q ] = node.transform;
            node.name = "Node " + q;
            node.transform.position = Vector3.zero;
            node.transform.localPosition = Vector3.zero;
            node.transform.localScale = Vector3.one;
            node.transform.parent = gameObject.transform;

            // Create a vector that is orthogonal to the positioning vector that is also orthogonal to the reel (just used for rotation)
            Vector3 dimensionAxis = Vector3.Cross( gameObject.transform.right, pos );
            node.transform.localRotation = Quaternion.LookRotation( pos, -dimensionAxis );
            node.transform.localPosition = flat ? Vector3.zero + node.transform.up * q * symbolHeight : node.transform.forward * -y;

            // Add graphics to the reel
            SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject( referenceSprite.imageName, Vector3.zero );
            node.transform.localScale = Vector3.one;
            sgo.transform.parent = null;
            sgo.transform.parent = node.transform;
            sgo.transform.position = Vector3.zero;
            sgo.transform.localPosition = Vector3.zero;
            sgo.transform.rotation = Quaternion.identity;
            sgo.transform.localRotation = Quaternion.identity;
            sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;

            // Move to next position
            curTheta += deltaTheta;
        }
        curAngle = 0;
    }

    public GameObject GameObject()
    {
        return gameObject;
    }

    // Called Every Frame
    public void Update()
    {
        // Only do this after initialization is complete
        if ( Application.isPlaying && wheelSymbolQ != null )
        {
            // Peform necessary state-based updates to the reel
            ReelUpdate();

            // Rotate Parent about X
            gameObject.transform.localRotation = Quaternion.AngleAxis( curAngle, Vector3.right );

            // Add and Remove Symbols as Needed
            SetSymbolsOnReel();
        }
    }

    void SetSymbolsOnReel()
    {
        // Remove Symbols that we are no longer using
        WheelIndexStopIndex lastEntry = RemoveNonVisibleSymbols();

        // Add Symbols that we do need
        AddNewSymbols( lastEntry );
    }

    public SpriteGameObject CreateAndSetupNewSGO( string spriteName )
    {
        // Add a new SpriteGameObject to the symbol dictionary
        SpriteGameObject sgoNew = SpriteGameObject.CreateSpriteGameObject( spriteName, Vector3.zero );

        // Setup transforms
        sgoNew.gameObject.transform.parent = null;
        sgoNew.gameObject.transform.position = Vector3.zero;
        sgoNew.gameObject.transform.localPosition = Vector3.zero;
        sgoNew.gameObject.transform.localScale = Vector3.one;

        // Set off
        sgoNew.gameObject.active = false;

        // Set Origin
        sgoNew.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;

        // Add symbol animation to new SGO. Also perform necessary initialization
        if ( ( sgoNew.gameObject.GetComponent<Animation>() ) == null )
            sgoNew.gameObject.AddComponent<Animation>();

        sgoNew.gameObject.GetComponent<Animation>().playAutomatically = false;

        if ( symbolAnim != null )
        {
            sgoNew.gameObject.GetComponent<Animation>().AddClip( symbolAnim, "anim" );
        }

        if ( hiPaySymbolAnim != null )
        {
            sgoNew.gameObject.GetComponent<Animation>().AddClip( hiPaySymbolAnim, "hipay" );
        }

        if ( popAnim != null )
        {
            sgoNew.gameObject.GetComponent<Animation>().AddClip( popAnim, "pop" );
        }

        if ( lastFrameAnim != null )
        {
            sgoNew.gameObject.GetComponent<Animation>().AddClip( lastFrameAnim, "last" );
        }

        // Check if there's a particle trail associated with the symbol
        if ( symbolParticleDict.ContainsKey( spriteName ) )
        {
            ParticleSystem p = Instantiate<ParticleSystem>( symbolParticleDict[ spriteName ] );
            if ( p )
            {
                p.transform.parent = sgoNew.gameObject.transform;
                p.transform.localPosition = Vector3.zero;
                p.Stop();
            }
        }

        if ( symbolParticleStopDict.ContainsKey( spriteName ) )
        {
            ParticleSystem p = Instantiate<ParticleSystem>( symbolParticleStopDict[ spriteName ] );
            if ( p )
            {
                p.transform.parent = sgoNew.gameObject.transform;
                p.transform.localPosition = Vector3.zero;
                p.Stop();
            }
        }

        sgoNew.gameObject.GetComponent<Animation>().Rewind();
        sgoNew.gameObject.GetComponent<Animation>().Stop();
        return sgoNew;
    }

    // Initialize Reel
    public void InitReel()
    {
        // Delete Any Existing Graphics
        for ( int q = 0; q < reelNodes.Length; q++ )
        {
            // If wheel node has children
            if ( reelNodes[ q ].GetChildCount() > 0 )
            {

                // Children are copied out first because detaching one shifts the indices and count
                // the loop would read.
                GameObject [] toDelete = new GameObject[ reelNodes[ q ].GetChildCount() ];
                for ( int p = 0; p < reelNodes[ q ].GetChildCount(); p++ )
                    toDelete[ p ] = reelNodes[ q ].GetChild( p ).gameObject;
                for ( int p = 0; p < toDelete.Length; p++ )
                {
                    GameObject obj = toDelete[ p ];
                    // Detach it from the reel
                    obj.transform.parent = null;
                    obj.gameObject.active = false;
                    DestroyImmediate( obj ); // but forgot null-ness
                }
            }
        }

        // Reset sprites found in the sprite dictionary map
        Dictionary<string, bool> spritesFoundInPool = new Dictionary<string, bool>();
        // Collects the distinct sprite names on the strip. Each name gets two pooled, inactive
        // sprites up front, and more are made on demand in CreateSpriteFromCacheOntoReel.
        for ( int i = 0; i < spriteArray.Length; i++ )
        {
            if ( !spritesFoundInPool.ContainsKey( spriteArray[ i ] ) )
            {
                spritesFoundInPool[ spriteArray[ i ] ] = true;
            }
        }

        // For each sprite
        stopSymbolDict = new Dictionary<string, List<SpriteGameObject>>();
        foreach ( KeyValuePair<string, bool> pair in spritesFoundInPool )
        {
            List<SpriteGameObject> lst = new List<SpriteGameObject>();
            for ( int i = 0; i < 2; i++ )
            {
                SpriteGameObject sgoNew = CreateAndSetupNewSGO( pair.Key );
                lst.Add( sgoNew );
            }
            stopSymbolDict[ pair.Key ] = lst;
        }

        // Create Symbol Queue
        wheelSymbolQ = new LastQ<WheelIndexStopIndex>();

        // Store off the circumference
        circumference = 2 * Mathf.PI * radius;

        // Convert Speed (i.e. distance/sec to distance/ anti-clockwise angle (not literal, more of a relative measure)
        pixelVelocityToAngle = 360 / circumference;

        // How many seconds until this sucker actually starts spinning
        startLag = 0;

        // Other transient variables
        centerSym = null;

        // At start stop is center
        stopPositionIndex = 5;

        // Starting State
        curState = EReelState.ERS_READY_FOR_SPIN;

        // Tweak constants based on reel

        // What external forces are on the reel (this is a hack for gravity, damping, backtension, etc)
        hitchAcc = new Vector3( 0, -1900, 0 );

        // Calculate what max should be
        maxSpinVelocitySetting = 2100 * spinVelocityScalar;
        maxSpinVelocity = maxSpinVelocitySetting;

        // Default Acceleration
        spinAcc = new Vector3( 0, 3150 * spinVelocityScalar, 0 );
        spinAcc.y = maxSpinVelocity;

        // What external forces are on the reel (this is a hack for gravity, damping, backtension, etc)
        hitchAcc = new Vector3( 0, -2850 * spinVelocityScalar, 0 );

        // Pull back in seconds
        hitchDistance = 0f;
        hitchStartPos = Vector3.zero;

        // Default to no velocity
        velocity = Vector3.zero;

        // How long to spin
        spinDurationSetting = 1.2f;
        spinDurationSecond = 0f;
        spinDuration = 0;

        // Initial bounce duration
        bounceTimeInit = 0.55f;
        bounceTimeInit = 0.05f;

        // The first AudioSource on the object becomes stopSource. The other sources are added only
        // when unassigned.
        stopSource = gameObject.GetComponent<AudioSource>();
        if ( stopSource == null )
        {
            stopSource = gameObject.AddComponent<AudioSource>();
        }

        stopSource.playOnAwake = false;
        stopSource.volume = 0.27f;
        stopSource.clip = stopSound;

        if ( spinUpSource == null )
            spinUpSource = gameObject.AddComponent<AudioSource>();
        spinUpSource.playOnAwake = false;
        spinUpSource.volume = 0.55f;
        spinUpSource.clip = spinUpSound;

        if ( popSource == null )
            popSource = gameObject.AddComponent<AudioSource>();
        popSource.playOnAwake = false;
        popSource.volume = 0.65f;
        popSource.clip = popSound;

        if ( symbolAnimSource == null )
            symbolAnimSource = gameObject.AddComponent<AudioSource>();
        symbolAnimSource.playOnAwake = false;
        symbolAnimSource.volume = 0.8f;

        if ( symbolAnimSounds != null && symbolAnimSounds.Count > 0 )
        {
            symbolAnimSource.clip = null;
        }

        if ( wildAnimSource == null )
            wildAnimSource = gameObject.AddComponent<AudioSource>();
        wildAnimSource.playOnAwake = false;
        wildAnimSource.volume = 0.8f;
        if ( symbolAnimSounds != null && symbolAnimSounds.Count > 1 )
        {
            wildAnimSource.clip = null;
        }

        popOnStop = false;
        popNameList.Clear();
    }

    // Wake
    void Awake()
    {
        if ( Application.isPlaying )
        {
        }
    }

    #endregion

    #region Sounds
    void StopSpinSound()
    {
        stopSource.Play();
        spinUpSource.Stop();
    }

    void SpinUpSound()
    {
        spinUpSource.Play();
    }

    void PopSound()
    {
        popSource.pitch = UnityEngine.Random.Range( 0.8f, 1.2f );
        popSource.Play();
        spinUpSource.Stop();
    }
    #endregion

    #region Helpers
    int GetReelCenterStop()
    {
        if ( flat )
        {
            // Flat reels treat curAngle as a distance in symbol heights.
            return Mathf.RoundToInt( -curAngle / symbolHeight );
        }

        // Center of Reel (Above White Line)
        float reelThetaWidth = 360f / reelNodes.Length;
        return Mathf.RoundToInt( -curAngle / reelThetaWidth );
    }

    void AddSymbolToSymbolDict( SpriteGameObject sgo )
    {
        if ( sgo )
        {
            // The pool is keyed by GameObject name, so a returned sprite's name must already be a
            // key, or the indexer throws KeyNotFoundException.
            stopSymbolDict[ sgo.name ].Add( sgo );
            if ( sgo.gameObject.transform.GetChildCount() > 0 )
            {
                ParticleSystem ps = sgo.gameObject.GetComponentInChildren<ParticleSystem>( true );
                ps.Stop();
            }
        }
    }

    void RemoveSymbolFromWheel( WheelIndexStopIndex wisi )
    {
        // Detach it from the reel (and the queue)
        GameObject toDelete = reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].GetChild( 0 ).gameObject;
        toDelete.transform.parent = null;
        toDelete.transform.position = Vector3.zero;
        toDelete.transform.localPosition = Vector3.zero;
        toDelete.transform.localScale = Vector3.one;
        toDelete.transform.localRotation = Quaternion.identity;
        toDelete.transform.rotation = Quaternion.identity;
        toDelete.active = false;

        SpriteGameObject mainSprite = toDelete.GetComponent<SpriteGameObject>();

        if ( mainSprite.transform.GetChildCount() > 0 )
        {
            // Attached sprites are collected first because unparenting changes child indices. Each
            // one returns to the pool before the main sprite.
            List<SpriteGameObject> sgoList = new List<SpriteGameObject>();

            for ( int i = 0; i < mainSprite.transform.GetChildCount(); i++ )
            {
                SpriteGameObject childSprite = mainSprite.transform.GetChild( i ).gameObject.GetComponent<SpriteGameObject>();
                if ( childSprite )
                {
                    sgoList.Add( childSprite );
                }
            }

            foreach ( SpriteGameObject childSprite in sgoList )
            {
                childSprite.transform.parent = null;
                childSprite.transform.position = Vector3.zero;
                childSprite.transform.localPosition = Vector3.zero;
                childSprite.transform.localScale = Vector3.one;
                childSprite.transform.localRotation = Quaternion.identity;
                childSprite.gameObject.active = false;

                AddSymbolToSymbolDict( childSprite );
            }
        }
        AddSymbolToSymbolDict( mainSprite );
    }

    public void SetSymbolAnimations( Dictionary<string, SymbolAnimationSetting> _symbolAnimNameDict )
    {
        symbolAnimNameDict = _symbolAnimNameDict;
    }

    public void SetSymbolParticleTrails( Dictionary<string, ParticleSystem> _symbolParticleDict, Dictionary<string, ParticleSystem> _symbolParticleStopDict )
    {
        symbolParticleDict = _symbolParticleDict;
        symbolParticleStopDict = _symbolParticleStopDict;
    }

    #endregion
    #region Modulos Protection
    int NormalizedStopIndex( int stopIndex )
    {
        // C# % keeps the sign of the dividend: -1 % 20 is -1, shifted here to 19. A zero-length
        // spriteArray throws DivideByZeroException.
        int ret = stopIndex % spriteArray.Length;
        if ( ret < 0 )
            ret += spriteArray.Length;
        return ret;
    }

    int NormalizedWheelIndex( int wheelIndex )
    {
        // Same wrapping over the node count, e.g. wheel index -3 with 20 nodes maps to node 17.
        int ret = wheelIndex % reelNodes.Length;
        if ( ret < 0 )
            ret += reelNodes.Length;
        return ret;
    }
    #endregion

    #region Add/Remove Helpers
    void CreateSpriteFromCacheOntoReel( WheelIndexStopIndex index, string spriteName )
    {
        // SpriteDictionary may not contain this key yet
        if ( !stopSymbolDict.ContainsKey( spriteName ) )
        {
            List<SpriteGameObject> newSGOList = new List<SpriteGameObject>();
            stopSymbolDict[ spriteName ] = newSGOList;
        }

        // Get the symbol list for this sprite
        List<SpriteGameObject> symbolList = stopSymbolDict[ spriteName ];
        // An empty pool gets one new sprite, so the RemoveAt below always has an entry.
        if ( symbolList.Count <= 0 )
        {
            SpriteGameObject extra = CreateAndSetupNewSGO( spriteName );
            stopSymbolDict[ spriteName ].Add( extra );
        }

        // Get/remove an unused SGO of the specified name (ready to put onto the wheel)
        SpriteGameObject sgo = stopSymbolDict[ spriteName ][ 0 ];
        stopSymbolDict[ spriteName ].RemoveAt( 0 );

        // Reset Transformation
        sgo.gameObject.transform.parent = null;
        sgo.gameObject.transform.localPosition = Vector3.zero;
        sgo.gameObject.transform.localScale = Vector3.one;
        sgo.gameObject.transform.position = Vector3.zero;
        sgo.gameObject.transform.localRotation = Quaternion.identity;
        sgo.gameObject.transform.rotation = Quaternion.identity;

        // Move it onto the queue
        // Add to new parent
        sgo.gameObject.transform.parent = reelNodes[ NormalizedWheelIndex( index.WheelIndex ) ];
        sgo.gameObject.active = true;

        // Redo Transformation
        sgo.gameObject.transform.localRotation = Quaternion.identity;
        sgo.gameObject.transform.localPosition = Vector3.zero;
        sgo.gameObject.transform.localScale = Vector3.one;

        // Children left on a pooled sprite are its particle systems, since RemoveSymbolFromWheel
        // detaches attached sprites. The first one found is shown and replayed.
        if ( sgo.gameObject.transform.GetChildCount() > 0 )
        {
            ParticleSystem ps = sgo.gameObject.GetComponentInChildren<ParticleSystem>();
            ps.GetComponent<Renderer>().enabled = true;
            ps.Play();
        }
    }

    void CreateSpriteFromCacheOntoReelSymbol( WheelIndexStopIndex index, string spriteName )
    {
        // SpriteDictionary may not contain this key yet
        if ( !stopSymbolDict.ContainsKey( spriteName ) )
        {
            List<SpriteGameObject> newSGOList = new List<SpriteGameObject>();
            stopSymbolDict[ spriteName ] = newSGOList;
        }

        // Get the symbol list for this sprite
        List<SpriteGameObject> symbolList = stopSymbolDict[ spriteName ];
        if ( symbolList.Count <= 0 )
        {
            SpriteGameObject extra = CreateAndSetupNewSGO( spriteName );
            extra.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;

            stopSymbolDict[ spriteName ].Add( extra );
        }

        // Get/remove an unused SGO of the specified name (ready to put onto the wheel)
        SpriteGameObject sgo = stopSymbolDict[ spriteName ][ 0 ];
        stopSymbolDict[ spriteName ].RemoveAt( 0 );

        // Reset Transformation
        sgo.gameObject.transform.parent = null;
        sgo.gameObject.transform.localPosition = Vector3.zero;
        sgo.gameObject.transform.position = Vector3.zero;
        sgo.gameObject.transform.localScale = Vector3.one;
        sgo.gameObject.transform.localRotation = Quaternion.identity;
        sgo.gameObject.transform.rotation = Quaternion.identity;
        // Move it onto the queue
        // Add to new parent
        sgo.gameObject.transform.parent = reelNodes[ NormalizedWheelIndex( index.WheelIndex ) ].GetChild( 0 );
        sgo.gameObject.active = true;

        // Redo Transformation
        sgo.gameObject.transform.localRotation = Quaternion.identity;
        sgo.gameObject.transform.localPosition = new Vector3( 0, 0, -1 );
        sgo.gameObject.transform.localScale = Vector3.one;
    }

    // Full create and add process for symbol
    void AddSymbolToWheel( WheelIndexStopIndex index ) // where the index is the actual wheel position, not the stop sign
    {
        int realStop = index.StopIndex;
        // These exceptions are due to how stop strings are specified (int array indexed from bottom)
        // But the stop index on the wheel is indexed from top
        if ( realStop < 0 || realStop >= spriteArray.Length || !stopSymbolDict.ContainsKey( spriteArray[ realStop ] ) )
            realStop = realStop % spriteArray.Length;

        string spriteName = spriteArray[ realStop ];
        // State how to map from 
        CreateSpriteFromCacheOntoReel( index, spriteName );

        wheelSymbolQ.Enqueue( index );
    }

    // Sprite = SpriteGameObject
    void AddNewSymbols( WheelIndexStopIndex lastEntry )
    {
        // Get where the reel center is on the wheel
        int wheelCenterStop = GetReelCenterStop() - 2;

        // Figure out where the reel should be
        int diff = wheelCenterStop - lastEntry.WheelIndex + 1;

        // Ensures at least X added to bottom
        if ( diff < 0 )
        {
            // Hack to counterout scaling in visible symbold hack, otherwise, we'd get one much at the top all the time!
            if ( wheelSymbolQ.Count == 0 )
            {
                lastEntry.WheelIndex -= 2;
                lastEntry.StopIndex -= 2;

                for ( int i = 0; i < 5; i++ )
                {
                    WheelIndexStopIndex wisi = new WheelIndexStopIndex( lastEntry.WheelIndex, NormalizedStopIndex( lastEntry.StopIndex ) );
                    AddSymbolToWheel( wisi );
                    lastEntry.WheelIndex++;
                    lastEntry.StopIndex++;
                }
            }
            else
            {
                // This counts the queued slots from center - 2 up to Last, and the loop tops the
                // window up to center + 2. Example: center 10 and Last 11 give 4, so one symbol at
                // wheel 12 is added. Nothing is added once Last reaches center + 2.
                int symbolsToAdd = wheelSymbolQ.Last.WheelIndex - wheelCenterStop + 1;

                int diff2 = 5 - symbolsToAdd;
                for ( int i = 0; i < diff2; i++ )
                {
                    WheelIndexStopIndex wisi = new WheelIndexStopIndex( wheelSymbolQ.Last.WheelIndex + 1, NormalizedStopIndex( wheelSymbolQ.Last.StopIndex + 1 ) );
                    AddSymbolToWheel( wisi );
                }
            }
        }
        else
        {
            // Starts at center - 1 and adds five consecutive slots. Stop indices advance by the
            // same diff, so the strip sequence continues.
            WheelIndexStopIndex wisi = new WheelIndexStopIndex( lastEntry.WheelIndex + diff, lastEntry.StopIndex + diff );
            for ( int i = 0; i < 5; i++ )
            {
                WheelIndexStopIndex wisi2 = new WheelIndexStopIndex( wisi.WheelIndex, NormalizedStopIndex( wisi.StopIndex ) );
                AddSymbolToWheel( wisi2 );
                wisi.WheelIndex++;
                wisi.StopIndex++;
            }
        }

        // centerSym is the first queued entry at the center. If none matches, it keeps its
        // previous value.
        int reelCenterStop = GetReelCenterStop();
        // Center should always be pulled from current wheel during update
        foreach ( WheelIndexStopIndex wisi in wheelSymbolQ )
        {
            if ( wisi.WheelIndex == reelCenterStop )
            {
                // Update the real centerstop
                centerSym = wisi;
                return;
            }
        }
    }

    // Returns WheelIndex of one past last symbol
    WheelIndexStopIndex RemoveAllSymbols()
    {
        while ( wheelSymbolQ.Count > 0 )
        {
            WheelIndexStopIndex wisi = wheelSymbolQ.Dequeue();
            RemoveSymbolFromWheel( wisi );
        }

        int reelCenterStop = GetReelCenterStop();
        return new WheelIndexStopIndex( reelCenterStop, NormalizedStopIndex( reelCenterStop ) );
    }

    // Returns WheelIndex of last symbol
    WheelIndexStopIndex RemoveNonVisibleSymbols()
    {
        int reelCenterStop = GetReelCenterStop();

        // Don't remove anything until we have pushed it off for at least two spots
        if ( wheelSymbolQ.Count > 0 )
        {
            WheelIndexStopIndex nextToRemove = wheelSymbolQ.Peek();
            int dist = reelCenterStop - nextToRemove.WheelIndex;
            // Drops entries from the front while the oldest slot is more than numVisibleSymbols
            // behind the center. The count uses dist--, so it relies on queued wheel indices
            // rising by one. Example: numVisibleSymbols 3, center 10, oldest 5: slots 5 and 6 are
            // removed.
            while ( dist > numVisibleSymbols )
            {
                if ( wheelSymbolQ.Count > 0 )
                {
                    nextToRemove = wheelSymbolQ.Dequeue();
                    RemoveSymbolFromWheel( nextToRemove );
                    dist--;
                }
                else
                {
                    // Return Last Removed
                    return nextToRemove;
                }
            }

            // Return Last
            return wheelSymbolQ.Last;
        }

        // Return Center
        return new WheelIndexStopIndex( reelCenterStop, 0 );
    }
    #endregion


    public bool Visible
    {
        set
        {
            gameObject.active = value;
        }
        get
        {
            return gameObject.active;
        }
    }

    #region Logic
    float GetDistanceFromSymbol( WheelIndexStopIndex symbol )
    {
        if ( flat )
        {
            return ( symbolHeight * symbol.WheelIndex ) - -curAngle;
        }
        float symbolTheta = ( 360f / reelNodes.Length ) * ( symbol.WheelIndex );
        float dist = symbolTheta - -curAngle;

        return dist;
    }

    #endregion

    #region STOP/SPIN External Interface
    // Disregards timing information passed in if not a skill stop
    public void Spin()
    {
        curState = EReelState.ERS_INIT;
    }

    // Input: Which sym to stop at
    // Input: Reaction time spin delay
    public void Spin( int stop, float delay, float duration, bool keepSpinning )
    {
        // Reset Symbol Animations
        for ( int i = -1; i < 2; i++ )
        {
            ResetSymbolAnimation( i, true );
        }

        spinDurationSetting = duration;
        curStartLag = delay;
        stopPositionIndex = stop;
        this.keepSpinning = keepSpinning;

        Spin();
    }

    public void Spin( int stop, float delay, float duration, float secondDuration, float velocity, bool keepSpinning )
    {
        spinDurationSecond = secondDuration;
        Spin( stop, delay, duration, keepSpinning );
    }

    // Temporarily stops spinning for expo spin on regular Z, does motion blurred spin elsewhere
    public void SpinToStop( int stop )
    {
        stopPositionIndex = NormalizedStopIndex( stop );
        curStartLag = 0;
        curState = EReelState.ERS_SPIN_TO_STOP;
    }

    // Input: Stop which sym (what we're actually sending to the server)
    // Input: curStartLag (currently not used for stop
    public void SkillStop()
    {
        if ( curState == EReelState.ERS_SPINNING || curState == EReelState.ERS_SPINNING_UP || curState == EReelState.ERS_HITCHING )
        {
            if ( !keepSpinning )
            {
                skillStop = true;
            }
        }
    }

    // Do sound and callbacks for reel stopped
    private void ReelStopped()
    {

        // Check if there are any pops
        bool popped = false;

        if ( popOnStop )
        {
            // The range is inclusive, so the defaults -1 to 1 check three slots.
            for ( int i = popStartIndex; i <= popStopIndex; i++ )
            {
                SpriteGameObject targetSymbol = GetGameObjectAtIndex( i, string.Empty );
                if ( popNameList.Contains( targetSymbol.name ) )
                {
                    PlayPopAnimation( i );
                    PopSound();
                    popped = true;
                    // Index 0 is the first child particle system and index 1 the second.
                    // CreateAndSetupNewSGO adds the trail before the stop effect; the stop effect
                    // is replayed and the trail hidden.
                    if ( targetSymbol.gameObject.transform.GetChildCount() > 1 )
                    {
                        ParticleSystem[] pss = targetSymbol.gameObject.GetComponentsInChildren<ParticleSystem>();
                        pss[ 1 ].GetComponent<Renderer>().enabled = true;
                        pss[ 1 ].Stop();
                        pss[ 1 ].Play();
                        pss[ 0 ].Stop();
                        pss[ 0 ].GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }

        // A pop plays its own sound instead of the stop sound.
        if ( !popped )
        {
            StopSpinSound();
        }

        // User Callback
        if ( reelStoppedCallback != null )
        {
            reelStoppedCallback( reelID, popped );
        }
    }

    // Called Every Frame
    public void ReelUpdate()
    {
        float timeScale = TIME_SCALE;

        // Time limit, so that we don't get funky physics updates when the system is stuttering
        float deltaTime = Time.deltaTime * timeScale > 0.03f ? 0.03f : Time.deltaTime * timeScale;

        switch ( curState )
        {
            // These are the spin states
            case EReelState.ERS_INIT: // Normal Spin Operation
                {
                    skillStop = false;
                    spinUp = false;

                    maxSpinVelocity = maxSpinVelocitySetting;

                    // Reset velocity
                    velocity = Vector3.zero;
                    hitchStartPos = Vector3.zero;

                    // Decrement
                    curStartLag -= deltaTime;

                    // Wait until the user reaction time has passed for auto spin
                    if ( curStartLag < 0 )
                        curState = EReelState.ERS_HITCHING;
                }
                break;
            case EReelState.ERS_HITCHING:
                {
                    // Check that hitched earlier, so as to leave the velocity alone during skill stop
                    velocity += hitchAcc * deltaTime;

                    hitchStartPos += velocity * deltaTime;

                    // hitchDistance is 0 after InitReel, so any movement in the first hitch frame
                    // ends the hitch. skillStop ends it at once too.
                    if ( hitchStartPos.magnitude > hitchDistance || skillStop )
                    {
                        curState = EReelState.ERS_SPINNING_UP;

                        // Only spin up if the system has successfully taken over the reel
                        velocity = Vector3.zero;
                        spinDuration = spinDurationSetting;
                    }
                }
                break;
            case EReelState.ERS_SPINNING_UP:
                {
                    velocity += spinAcc * deltaTime;

                    // Target velocity regardless
                    velocity = spinAcc;
                    velocity.Normalize();
                    velocity *= maxSpinVelocity;

                    curState = EReelState.ERS_SPINNING;
                }
                break;
            case EReelState.ERS_SPINNING:
                {
                    // With keepSpinning the timer is frozen and SkillStop refuses to set
                    // skillStop, so the reel spins until KeepSpinning is cleared.
                    if ( !keepSpinning )
                    {
                        // Update Spin Duration
                        spinDuration -= deltaTime;
                    }

                    // Its time to stop
                    if ( spinDuration < 0 || skillStop )
                    {
                        // Switch to next segment of spinning
                        if ( spinDurationSecond > 0 )
                        {
                            spinDuration = spinDurationSecond;
                            spinDurationSecond = 0;
                            maxSpinVelocity = maxSpinVelocity * 1.5f;
                            curState = EReelState.ERS_SPINNING_UP;
                            SpinUpSound();
                            spinUp = true;
                        }
                        else if ( SpliceAllowed() )
                        {
                            curState = EReelState.ERS_SPLICING;

                            // Set current stop for splice
                            prevCenterSym = centerSym;
                            // Prep for splice
                            SetSplice();

                        }
                    }
                }
                break;
            case EReelState.ERS_SPIN_TO_STOP:
                {
                    // Target velocity regardless
                    velocity = spinAcc;
                    velocity.Normalize();
                    velocity *= maxSpinVelocity;

                    // WORKAROUND: ONLY DO SPLICE HERE
                    velocity *= 0.475f;
                    curState = EReelState.ERS_SPLICING;
                    spinDuration = 0;

                }
                break;
            case EReelState.ERS_SPLICING:
                {
                    // Move to check if the stop we are waiting for has actually arrived
                    prevCenterSym = centerSym;

                    // Found the desired Symbol in the center, just #Meteor all over this situation
                    if ( centerSym.GetStopIndex() == stopPositionIndex )
                    {
                        // Store off
                        targetSym = centerSym;
                        curState = EReelState.ERS_WAIT;

                        // Set up for next state
                        bounceTime = 0;

                        // ReelStopped callback invoke
                        ReelStopped();
                    }
                }
                break;
            case EReelState.ERS_WAIT:
                {
                    // Now we need to wait for the wheel to actually bring it back down
                    float reelThetaWidth = flat ? symbolHeight : 360f / reelNodes.Length;
                    float minDistance = reelThetaWidth * 0.75f;

                    float dist = GetDistanceFromSymbol( targetSym );

                    // If we're past, then stop to
                    if ( Mathf.Abs( dist ) > minDistance )
                    {
                        float remainder = Mathf.Abs( dist ) - minDistance;

                        // Time to bounce
                        velocity = this.spinAcc;
                        velocity.Normalize();
                        velocity *= remainder; // hack to make socket stop open up

                        // Move Key Frame (but move back to start)
                        curAngle += velocity.y;

                        velocity = this.spinAcc;
                        velocity.Normalize();
                        // Reverses at 0.175 of the configured top speed, e.g. 2100 × 0.175 =
                        // 367.5, so ERS_BOUNCING sees dist climb back toward zero.
                        velocity *= -maxSpinVelocitySetting * 0.175f; // Hack, was already calibrated


                        curState = EReelState.ERS_BOUNCING;
                    }
                }
                break;
            case EReelState.ERS_BOUNCING:
                {
                    // Boring way right now
                    float reelThetaWidth = flat ? symbolHeight : 360 / (float)reelNodes.Length;
                    float dist = GetDistanceFromSymbol( targetSym );

                    // dist stays negative while the reel is still past the target. At zero or
                    // above, the angle is snapped to the exact slot.
                    if ( dist < 0 )
                    {
                        // Not quite bounced back
                    }
                    else
                    {
                        velocity = Vector3.zero;
                        curAngle = -(float)targetSym.WheelIndex * reelThetaWidth;
                        curState = EReelState.ERS_RESULTS;

                        // Velocity is zeroed first because GotoStop calls Update, which runs
                        // ReelUpdate again inside this frame. The angle step at the end of both
                        // runs is then zero.
                        GotoStop( targetSym.StopIndex );
                    }
                }
                break;
            case EReelState.ERS_RESULTS:
                {
                }
                break;
            case EReelState.ERS_READY_FOR_SPIN:
                {
                    // Reset Start Timer
                    curStartLag = startLag;
                }
                break;
            default:
                break;
        }

        // Advancing the reel lowers curAngle, which raises the center wheel index. Example:
        // velocity 2100, circumference 1000, scale 1 and dt 0.03 give 2100 × 0.36 × 0.03 = 22.68°
        // per frame.
        curAngle -= velocity.y * pixelVelocityToAngle * visibleSymbolsScale * deltaTime;
        // Rounds to four decimals, e.g. -37.123456 becomes -37.1235.
        curAngle = Mathf.RoundToInt( curAngle * 10000f ) / 10000f;
    }

    // Useful for me
    public void GotoStop( int stop )
    {
        SetStop( stop ); // hack

        // Distance per angle-cw
        float reelThetaWidth = flat ? symbolHeight : 360 / (float)reelNodes.Length;
        // Afterwards the center's wheel index equals stop, so wheel and stop indices line up until
        // the next splice. Example: stop 7 with 20 nodes gives curAngle -126°.
        curAngle = -stop * reelThetaWidth;

        // Every queued symbol goes back to the pool. The returned entry is the new center with its
        // stop normalized, and AddNewSymbols rebuilds the window around it.
        WheelIndexStopIndex index = RemoveAllSymbols();
        SetStop( index.StopIndex ); // redundant hack

        AddNewSymbols( index );

        Update();
    }
    #endregion

    #region Readiness

    /// <summary>
    /// ERS_BOUNCING ends in ERS_RESULTS, and DonePresentingResults moves on from it.
    /// </summary>
    public bool DoneSpinning()
    {
        return curState == EReelState.ERS_RESULTS;
    }

    public void DonePresentingResults()
    {
        if ( curState == EReelState.ERS_RESULTS )
        {
            curState = EReelState.ERS_READY_FOR_SPIN;
        }
    }

    public bool ReadyToSpin()
    {
        return curState == EReelState.ERS_READY_FOR_SPIN;
    }

    public bool ReadyToSkillStop()
    {
        return curState == EReelState.ERS_SPINNING
            || curState == EReelState.ERS_SPINNING_UP
            || curState == EReelState.ERS_HITCHING;
    }
    #endregion

    #region Helper Methods
    bool SpliceAllowed()
    {
        foreach ( WheelIndexStopIndex wisi in wheelSymbolQ )
        {
            if ( noSpliceZone.Contains( wisi.GetStopIndex() ) )
            {
                return false;
            }
        }
        return true;
    }

    public void SetSplice()
    {
        foreach ( WheelIndexStopIndex wisi in wheelSymbolQ )
        {
            wisi.InvalidateStopIndex();
        }

        // Queued stop indices are invalidated, then one symbol two stops before the target is
        // appended past the last queued slot. AddNewSymbols keeps counting up from it, so the
        // target follows two slots later. Example: target 7 on a 20-stop strip appends stop 5,
        // then 6 and 7 follow.
        int normalizedStopInQ = NormalizedStopIndex( stopPositionIndex - 2 );
        WheelIndexStopIndex wisiTest = new WheelIndexStopIndex( wheelSymbolQ.Last.WheelIndex + 1,
                                                                normalizedStopInQ );
        AddSymbolToWheel( wisiTest );
    }

    #endregion

    #region Setters
    public void SetStop( int stopIndex )
    {
        this.stopPositionIndex = stopIndex;
    }

    public void SetSymbolPop( string spriteName )
    {
        popOnStop = true;
        popNameList.Add( spriteName );
    }

    public void ClearSymbolPop()
    {
        popNameList.Clear();
        popOnStop = false;
    }
    #endregion

    #region Getters
    public int GetStop()
    {
        return stopPositionIndex;
    }

    // Get the protected stop (could be negative/greater than stropints length)
    public int GetNormalizedStop()
    {
        return NormalizedStopIndex( stopPositionIndex );
    }

    // Used in deciding what the forced stop should be if over flow
    public int GetNumberOfStops()
    {
        return spriteArray.Length;
    }

    public bool KeepSpinning
    {
        get { return keepSpinning; }
        set { keepSpinning = value; }
    }

    public int Stop
    {
        get { return stopPositionIndex; }
    }

    /// <summary>
    /// A positive idx looks at lower wheel indices, i.e. slots the reel has already carried past
    /// the center. Returns null when no queued slot has that index, and GetGameObjectAtIndex then
    /// throws.
    /// </summary>
    WheelIndexStopIndex GetWISIAtIndex( int idx )
    {
        int actualReelCenter = GetReelCenterStop() - idx;

        // If we found it return the sprite
        foreach ( WheelIndexStopIndex wisi in wheelSymbolQ )
        {
            if ( wisi.WheelIndex == actualReelCenter )
            {
                // Matches the current visible wheel
                return wisi;
            }
        }

        return null;
    }

    // Wraps around numvisiblesymbols (0 = center, etc)
    public SpriteGameObject GetGameObjectAtIndex( int idx, string tagName = "" )
    {
        WheelIndexStopIndex wisi = GetWISIAtIndex( idx );

        GameObject go = reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].GetChild( 0 ).gameObject;
        // In the default lookup, when child 0 is inactive the first active child is used. With a
        // tag, the first child with that tag is used, or the last child when none matches.
        if ( tagName.Length == 0 &&
            ( reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].childCount > 0 &&
            ( go.activeSelf == false ) ) )
        {
            for ( int i = 0; i < reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].childCount; i++ )
            {
                go = reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].GetChild( i ).gameObject;
                if ( go.activeSelf )
                {
                    break;
                }
            }
        }
        else if ( tagName.Length > 0 )
        {
            for ( int i = 0; i < reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].childCount; i++ )
            {
                go = reelNodes[ NormalizedWheelIndex( wisi.WheelIndex ) ].GetChild( i ).gameObject;
                if ( go.tag == tagName )
                {
                    break;
                }
            }
        }

        SpriteGameObject sgo = go.GetComponent<SpriteGameObject>();
        return sgo;
    }

    // Removes a specific symbol given the index (0=center, +/- 1 etc), directly
    public void RemoveSymbolAtIndex( int idx )
    {
        WheelIndexStopIndex wisi = GetWISIAtIndex( idx );

        RemoveSymbolFromWheel( wisi );
    }

    // Forces creation a specific sprite (by name) to a certain wheel symbol (by index), directly
    // Does not assume anything about the symbol currently there
    public void AddSymbolAtIndex( int idx, string spriteName )
    {
        WheelIndexStopIndex wisi = GetWISIAtIndex( idx );

        CreateSpriteFromCacheOntoReel( wisi, spriteName );
    }

    public void ReplaceSymbolAtIndex( int idx, string spriteName )
    {
        WheelIndexStopIndex wisi = GetWISIAtIndex( idx );

        // Check this actually contains this sprite
        // Remove it
        RemoveSymbolFromWheel( wisi );
        // Add it
        CreateSpriteFromCacheOntoReel( wisi, spriteName );
    }

    public Transform GetTransformAtIndex( int idx )
    {
        SpriteGameObject sgo = GetGameObjectAtIndex( idx, string.Empty );
        return sgo.transform;
    }

    // Forces creation a specific sprite (by name) to a certain wheel symbol (by index) as an attachment (needs to go under a specific pivot point)
    // Does not assume anything about the symbol currently there
    public void AttachSymbolAtIndex( int idx, string spriteName )
    {
        // Get The Actual Reel Wheel Index
        WheelIndexStopIndex wisi = GetWISIAtIndex( idx );
        // Get the symbol currently there (Represents a pivot point in this case)
        SpriteGameObject symAtIndex = GetGameObjectAtIndex( idx, string.Empty );

        // If we do not have an attachment, then add one (for some reason we ignore adding this if it already exists...)
        if ( symAtIndex.transform.GetChildCount() == 0 )
        {
            // Only a pivot without children gets an attachment. It is placed under the node's
            // first child, expected to be symAtIndex, then moved to z -15.
            CreateSpriteFromCacheOntoReelSymbol( wisi, spriteName ); ;

            SpriteGameObject test = symAtIndex.transform.GetChild( 0 ).gameObject.GetComponent<SpriteGameObject>();

            symAtIndex.transform.GetChild( 0 ).localPosition = new Vector3( 0, 0, -15 );
            symAtIndex.transform.GetChild( 0 ).localScale = new Vector3( 1, 1, 1 );
        }
    }

    #endregion

    public void PlayPopAnimation( int idx )
    {
        SpriteGameObject sgo = GetGameObjectAtIndex( idx, string.Empty );
        sgo.gameObject.GetComponent<Animation>().Play( "pop" );
    }

    // Get symbol animation length
    public float GetSymbolAnimationLength( int idx )
    {
        SpriteGameObject sgo = GetGameObjectAtIndex( idx, string.Empty );


        float mainSpeed = 1;

        string animName = "base";

        // Sprites without a settings entry fall back to "base" at speed 1. Returns 0 when no state
        // has that name.
        if ( symbolAnimNameDict.ContainsKey( sgo.name ) )
        {
            animName = symbolAnimNameDict[ sgo.name ].AnimName;
            mainSpeed = symbolAnimNameDict[ sgo.name ].AnimSpeed;
        }

        foreach ( AnimationState state in sgo.GetComponent<Animation>() )
        {
            if ( state.name == animName )
            {
                return state.length * mainSpeed;
            }
        }

        return 0f;
    }

    // Plays a symbol animation (by index, not symbol), Gets any generic animation beyond
    public void PlaySymbolAnimation( int idx, string tagName = "" )
    {
        SpriteGameObject sgo = GetGameObjectAtIndex( idx, tagName );


        float mainSpeed = 1;
        float blendSpeed = 1;

        string mainAnimName = "base";
        string blendAnimName = string.Empty;

        WrapMode mainWrapMode = WrapMode.Once;
        WrapMode blendWrapMode = WrapMode.Once;

        if ( symbolAnimNameDict.ContainsKey( sgo.name ) )
        {
            mainAnimName = symbolAnimNameDict[ sgo.name ].AnimName;
            blendAnimName = symbolAnimNameDict[ sgo.name ].BlendAnimName;
            mainSpeed = symbolAnimNameDict[ sgo.name ].AnimSpeed;
            blendSpeed = symbolAnimNameDict[ sgo.name ].AnimSpeed2;
            mainWrapMode = symbolAnimNameDict[ sgo.name ].AnimWrapMode1;
            blendWrapMode = symbolAnimNameDict[ sgo.name ].AnimWrapMode2;
        }

        // An animation already playing the main clip is left alone. Anything else playing is
        // stopped first.
        if ( sgo.GetComponent<Animation>().isPlaying )
        {
            if ( sgo.GetComponent<Animation>().IsPlaying( mainAnimName ) )
                return;
            else
                sgo.GetComponent<Animation>().Stop();
        }

        // Audio is tied to sprite names. "WILD" uses symbolAnimSounds[1] and wildAnimSource;
        // "HP_05" uses index 0, and only on reel 0. Looping is on unless symbolAnimLooping says
        // otherwise.
        if ( sgo.name == "WILD" )
        {
            if ( !wildAnimSource.isPlaying && symbolAnimSounds != null && symbolAnimSounds.Count > 1 )
            {
                AudioClip clip = symbolAnimSounds[ 1 ][ Random.Range( 0, symbolAnimSounds[ 1 ].Length ) ];
                wildAnimSource.clip = clip;
                wildAnimSource.loop = true;

                if ( symbolAnimLooping != null )
                    wildAnimSource.loop = symbolAnimLooping[ 1 ];

                wildAnimSource.Play();
            }
        }
        if ( sgo.name == "HP_05" && reelID == 0 )
        {
            if ( !symbolAnimSource.isPlaying && symbolAnimSounds != null && symbolAnimSounds.Count > 0 )
            {
                AudioClip clip = symbolAnimSounds[ 0 ][ Random.Range( 0, symbolAnimSounds[ 0 ].Length ) ];
                symbolAnimSource.clip = clip;
                symbolAnimSource.loop = true;

                if ( symbolAnimLooping != null )
                    symbolAnimSource.loop = symbolAnimLooping[ 0 ];
                symbolAnimSource.Play();
            }
        }

        foreach ( AnimationState state in sgo.GetComponent<Animation>() )
        {
            if ( state.name == mainAnimName && !( sgo.gameObject.GetComponent<Animation>().IsPlaying( mainAnimName ) ) )
            {
                sgo.gameObject.GetComponent<Animation>()[ mainAnimName ].wrapMode = mainWrapMode;
                // Play stops clips on the same layer by default, so the blend clip goes on layer 1
                // to run alongside the main clip on layer 0.
                sgo.gameObject.GetComponent<Animation>()[ mainAnimName ].layer = 0;
                sgo.gameObject.GetComponent<Animation>()[ mainAnimName ].speed = mainSpeed;

                sgo.gameObject.GetComponent<Animation>().Play( mainAnimName );

                if ( blendAnimName.Length == 0 )
                    break;
            }

            if ( blendAnimName.Length > 0 &&
                 state.name == blendAnimName && !( sgo.gameObject.GetComponent<Animation>().IsPlaying( blendAnimName ) ) )
            {
                sgo.gameObject.GetComponent<Animation>()[ blendAnimName ].layer = 1;
                sgo.gameObject.GetComponent<Animation>()[ blendAnimName ].wrapMode = blendWrapMode;
                sgo.gameObject.GetComponent<Animation>()[ blendAnimName ].speed = blendSpeed;
                sgo.gameObject.GetComponent<Animation>().Play( blendAnimName );
            }
        }
    }

    public void ResetSymbolAnimation( int idx, bool stopAllAnims, bool deleteSwappedSyms = false )
    {
        bool keepAnimation = false;
        // The "Shuf" tag picks a tagged child if one exists, otherwise the last child of the node.
        SpriteGameObject mainSgo = GetGameObjectAtIndex( idx, "Shuf" );

        if ( deleteSwappedSyms )
        {
            // Delete old Shuf) Syms
            if ( mainSgo.gameObject.tag == "Shuf" )
            {
                GameObject parent = mainSgo.gameObject;
                parent.transform.parent = null;
                // Both the component and its GameObject are destroyed immediately, so the lookup
                // below sees only the remaining children.
                DestroyImmediate( mainSgo );
                DestroyImmediate( parent );
            }

            // Get new Main Sym)
            mainSgo = GetGameObjectAtIndex( idx, string.Empty );
            mainSgo.gameObject.SetActive( true );
            mainSgo.Visible = true;
        }

        if ( symbolAnimNameDict.ContainsKey( mainSgo.name ) )
        {
            keepAnimation = symbolAnimNameDict[ mainSgo.name ].AnimKeepCycling;
        }

        // stopAllAnims overrides AnimKeepCycling.
        if ( !keepAnimation || stopAllAnims )
        {
            if ( symbolAnimSource.isPlaying && mainSgo.name == "HP_05" )
            {
                symbolAnimSource.Stop();
            }
            if ( wildAnimSource.isPlaying && mainSgo.name == "WILD" )
            {
                wildAnimSource.Stop();
            }

            mainSgo.gameObject.GetComponent<Animation>().Stop();

            // Only play reset (wheat place place really)
            PlayAnimContainsName( mainSgo, "reset" );

            mainSgo.gameObject.GetComponent<Renderer>().enabled = true;
            mainSgo.gameObject.transform.localScale = Vector3.one;
        }
    }

    private void PlayAnimContainsName( SpriteGameObject sgo, string name )
    {
        foreach ( AnimationState state in sgo.GetComponent<Animation>() )
        {
            if ( state.name.Contains( name ) )
            {
                sgo.GetComponent<Animation>().Play( state.name );
                break;
            }
        }
    }

    public void ReplaceSymbolPop( string animName )
    {
        for ( int i = -1; i < 2; i++ )
        {
            SpriteGameObject sgo = GetGameObjectAtIndex( i, string.Empty );
            if ( sgo.name == "BONUS" )
            {
                sgo.gameObject.GetComponent<Animation>()[ animName ].speed = 0.75f; ;
                sgo.gameObject.GetComponent<Animation>().Stop();
                sgo.gameObject.GetComponent<Animation>().Play( animName );
            }
        }
    }

    public int GetStopAtIndex( int idx )
    {
        // Input is the relative index... need to convert to real reel index...
        int reelCenterStop = GetReelCenterStop();
        int actualReelCenter = reelCenterStop - idx;
        // This is the fallback when no queued slot is at that position: centerSym's stop offset by
        // idx.
        int stop = centerSym.StopIndex - idx;

        // Fetch anything that might have changed during the interim
        foreach ( WheelIndexStopIndex wisi in wheelSymbolQ )
        {
            // Matches the current visible wheel
            if ( wisi.WheelIndex == actualReelCenter )
            {
                stop = wisi.StopIndex;
                break;
            }
        }
        return NormalizedStopIndex( stop );
    }

    #region Public Getters / Setters

    public string[] SpriteArray
    {
        get { return spriteArray; }
        set { spriteArray = value; }
    }

    public List<int[]> SpriteWeightArray
    {
        get { return spriteWeightArray; }
        set { spriteWeightArray = value; }
    }

    public void AddStopToNoSpliceZone( int stop )
    {
        noSpliceZone.Add( stop );
    }

    public bool SpinUp
    {
        // True during the second spin phase and while one is still pending.
        get { return spinUp || spinDurationSecond > 0; }
    }

    public int SymbolsVisible
    {
        get { return symbolsVisible; }
        set
        {
            // The scale is sqrt(visible / 3): 3 symbols give 1, 5 give about 1.29. ReelUpdate
            // multiplies the angular speed by it.
            visibleSymbolsScale = value / 3.0f;
            visibleSymbolsScale = Mathf.Sqrt( visibleSymbolsScale ); // slow it down a tad
            symbolsVisible = value;
        }
    }

    public int ReelStripLengthCheat
    {
        get { return reelStripLengthCheat; }
        set { reelStripLengthCheat = value; }
    }

    public bool WillPop
    {
        get { return popOnStop; }
    }
    #endregion
}
