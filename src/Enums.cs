/// <summary>
/// Declares the game's enumerations, each numbered explicitly from 0 upward in steps of one, and a
/// static class that exposes two avatarState members as int constants for code that compares plain
/// integers.
/// </summary>
public enum EnemyState
{
    /// <summary>
    /// Unity saves enum fields in scenes and prefabs as their integer values, so renumbering or
    /// reordering members here changes what existing saved data refers to.
    /// </summary>
    DEFAULT = 0,
    SPAWNING = 1,
    STUN = 2,
    DEAD = 3
}

public enum FadeState
{
    DEFAULT = 0,
    SPAWNING = 1,
    /// <summary>
    /// DEAD is 2 here but 3 in EnemyState, so an integer cast between these two enums matches
    /// like-named members only for DEFAULT and SPAWNING.
    /// </summary>
    DEAD = 2,
    SPAWNOUT = 3
}

public enum FireBulletTypeEnemy
{
    normal = 0,
    accel = 1
}

public enum FireEffectEnemy
{
    normal = 0,
    spread = 1
}

public enum HitReactType
{
    spark = 0,
    puff = 1,
    spike = 2
}

public enum HitTargetType
{
    wall = 0,
    enemy = 1,
    both = 2
}

public enum aspectOffsetType
{
    horizontalPosition = 0,
    scale = 1,
    xScale = 2,
    FOV = 3
}

public enum avatarState
{
    normal = 0,
    weaponChange = 1,
    spawning = 2,
    knockdown = 3,
    resurrecting = 4,
    stageClear = 5,
    dialogue = 6,
    timeOver = 7
}

public enum axisType
{
    rightStickX = 0,
    rightStickY = 1,
    leftTrigger = 2,
    rightTrigger = 3,
    dpadX = 4,
    dpadY = 5
}

public enum buttonType
{
    advance = 0,
    back = 1,
    retry = 2,
    start = 3,
    escape = 4,
    skipText = 5
}

public enum cameraModeType
{
    normal = 0,
    hudless = 1,
    isometric = 2,
    closeIn = 3
}

public enum dialogueAdvanceType
{
    any = 0,
    fire = 1,
    swap = 2
}

/// <summary>
/// Values rise in the order the stages are listed, from START at 0 to END at 4, so stages can be
/// compared numerically.
/// </summary>
public enum elevatorWave
{
    START = 0,
    TOMIDDLE = 1,
    MIDDLE = 2,
    TOEND = 3,
    END = 4
}

public enum fireType
{
    emitter = 0,
    scattershot = 1,
    spreadshot = 2,
    spawn = 3,
    grenade = 4,
    laser = 5,
    carbine = 6,
    microMissile = 7
}

public enum fuelType
{
    continuous = 0,
    discreet = 1
}

public enum indicatorSizes
{
    small = 0,
    regular = 1,
    large = 2
}

public enum indicatorTypes
{
    /// <summary>
    /// none is 0, the value a newly created field of this type holds by default in C#.
    /// </summary>
    none = 0,
    time = 1,
    powerupOption = 2,
    powerupSpeed = 3,
    powerupLock = 4,
    keg = 5,
    bomber = 6,
    bomb = 7,
    drone = 8,
    turret = 9,
    wasp = 10,
    dog = 11
}

public enum inputType
{
    none = 0,
    key_and_joypad = 1,
    keyboard = 2,
    joypad0 = 3,
    joypad1 = 4,
    joypad2 = 5,
    joypad3 = 6,
    joypadX0 = 7,
    joypadX1 = 8,
    joypadX2 = 9,
    joypadX3 = 10,
    /// <summary>
    /// COUNT equals 11, the number of members declared before it, so it can size arrays or bound
    /// loops over the real entries.
    /// </summary>
    COUNT = 11
}

public enum levelType
{
    normal = 0,
    boss = 1,
    tutorial = 2,
    whitebox = 3
}

public enum loopDoorType
{
    closed = 0,
    open = 1,
    locked = 2
}

public enum menuFunctionType
{
    menuNavigate = 0,
    quit = 1,
    startCampaign = 2,
    startEndless = 3,
    volume = 4,
    pauseResume = 5,
    levelSelect = 6,
    restartLevel = 7,
    nextLevel = 8,
    apply = 9,
    reset = 10,
    mainMenu = 11,
    clearSettings = 12,
    characterSelect = 13,
    getInput = 14,
    greenlight = 15
}

public enum menuHideCritera
{
    xinput = 0,
    linux = 1
}

public enum menuOptionsType
{
    fullscreen = 0,
    resolution = 1,
    quality = 2,
    vsync = 3,
    vibration = 4,
    input = 5
}

public enum musicType
{
    intensity = 0,
    phase = 1
}

public enum pushType
{
    origin = 0,
    vector = 1,
    attract = 2
}

public enum raytraceTypes
{
    none = 0,
    lineOfSight = 1,
    lineOfTravel = 2
}

public enum seekerTypes
{
    none = 0,
    seek = 1,
    flank = 2,
    controlled = 3
}

public enum shadowTypes
{
    none = 0,
    basic = 1,
    floating = 2
}

public enum spawnMethodType
{
    instant = 0,
    drop = 1,
    rise = 2
}

public enum triggerType
{
    fire = 0,
    swap = 1,
    fire2 = 2,
    swap2 = 3
}

public enum tutorialHighlightType
{
    enemy = 0,
    energy = 1,
    pickup = 2,
    battery = 3,
    enemyBig = 4
}

public enum upgradeTypes
{
    none = 0,
    emitterSize = 1,
    emitterWidth = 2,
    emitterRate = 3,
    emitterSpread = 4,
    fireCount = 5,
    fireRate = 6,
    bulletSpeed = 7,
    emitterVelocity = 8,
    burstRadius = 9,
    fireForce = 10,
    trailWidth = 11,
    laserWidthMin = 12,
    laserWidthMax = 13,
    laserDamageMin = 14,
    laserDamageMax = 15,
    visibilityFactor = 16
}

public enum visibilityTypes
{
    none = 0,
    spawnVisible = 1,
    spawnInvisible = 2
}

public enum voiceCallType
{
    shutdown = 0,
    timeCollect = 1,
    timeAppear = 2,
    timeDisappear = 3,
    crown = 4,
    crownRecover = 5,
    chain = 6
}

public enum voiceType
{
    normal = 0,
    lowPriority = 1,
    interupt = 2
}

public enum volumeType
{
    sfx = 0,
    voice = 1,
    music = 2
}

public enum weaponSoundTypes
{
    loop = 0,
    oneShot = 1
}

//Older name for avatarState's states, compared with cactus_behaviour.getCharacterState()
public static class eCharacterState
{
    /// <summary>
    /// Resolves to 3, so an int state equal to knockdown's value reads as Dead.
    /// </summary>
    public const int Dead = (int)avatarState.knockdown;
    /// <summary>
    /// Resolves to 4, resurrecting's value; both constants are computed from avatarState, so they
    /// follow it if its numbers change.
    /// </summary>
    public const int Chase = (int)avatarState.resurrecting;
}
