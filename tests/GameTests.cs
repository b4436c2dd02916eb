/*
 * Drives the game through xUnit facts and checks what it produces. Each test gets a fresh level
 * with console output captured. It then advances the game one frame at a time through Host.Frame
 * with a set of held keys, and asserts on velocities, stats, animator flags and the "sfx:" lines
 * printed. Hold, Press and Until step frames; Played, Count, InReach and Equipped read results.
 * The constructor's single frame runs before every test body and Dispose restores the console
 * afterwards. Tests run one at a time because Console.Out and the manager Instance properties are
 * process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start's level, keys held for frames, the result read.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Read fresh on each use, so expected values use the current frame's step.
    /// </summary>
    static float dt => Time.deltaTime;
    /// <summary>
    /// Kept so Dispose can put the real console back after SetOut redirected it.
    /// </summary>
    readonly TextWriter stdout = Console.Out;
    /// <summary>
    /// Collects every line written during the test; Played searches it.
    /// </summary>
    readonly StringWriter console = new StringWriter();
    /// <summary>
    /// xUnit creates a new class instance per fact, so each test starts from its own freshly built
    /// level.
    /// </summary>
    readonly Level level = Level.Build();
    /// <summary>
    /// These properties are re-evaluated on every access, so they follow the level's current player
    /// and enemies rather than a snapshot.
    /// </summary>
    PlayerMovement player => level.Player;
    Rigidbody body => player.PlayerRigidbody;
    EntityStats stats => player.GetComponent<EntityStats>();
    Animator animator => player.GetComponent<Animator>();
    EnemyMovement front => level.Enemies[0];
    EntityStats frontStats => front.GetComponent<EntityStats>();

    public GameTests()
    {
        // Redirect before the first frame so startup output is captured too; the empty frame lets
        // scripts wake and start before the test body runs.
        Console.SetOut(console);
        Host.Frame();
    }

    public void Dispose() => Console.SetOut(stdout);

    /// <summary>
    /// Every frame gets the same held keys; zero frames steps nothing.
    /// </summary>
    void Hold(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++) Host.Frame(keys);
    }

    /// <summary>
    /// Two frames: one with the key down, then one with nothing held, so the next Press is seen as
    /// a fresh press.
    /// </summary>
    void Press(KeyCode key)
    {
        Host.Frame(key);
        Host.Frame();
    }

    /// <summary>
    /// The condition is checked before each frame, so a condition already true steps no frames;
    /// after 1500 unmet checks the test fails.
    /// </summary>
    void Until(Func<bool> done, params KeyCode[] keys)
    {
        for (int i = 0; !done(); i++) {
            Assert.True(i < 1500, "never happened");
            Host.Frame(keys);
        }
    }

    /// <summary>
    /// Multiline anchors count each whole "sfx: name" line once, and the optional \r accepts CRLF
    /// endings.
    /// </summary>
    int Played(string clip) => Regex.Matches(console.ToString(), $"^sfx: {clip}\r?$", RegexOptions.Multiline).Count;

    static int Count(string name) => GameObject.all.Count(g => g.name == name);

    /// <summary>
    /// True when the enemy's collider overlaps a 1.2-radius sphere around the player's attack
    /// collider.
    /// </summary>
    bool InReach(EnemyMovement enemy) =>
        Physics.OverlapSphere(player.AttackCollider.transform.position, 1.2f).Contains(enemy.coll);

    /// <summary>
    /// Exactly one item counts as equipped.
    /// </summary>
    bool Equipped() => InventoryManager.Instance.Items.Count == 1;

    [Fact]
    public void Start_AwakesManagersAndStartsEveryScript_AndIgnoresUnknownWords()
    {
        Assert.True(InputManager.Instance && InventoryManager.Instance && GlobalManager.instance && EffectManager.Instance && Interaction.Instance);
        Assert.NotNull(InputManager.Instance.OnMovement);
        Assert.NotNull(InputManager.Instance.OnPressCTRL);
        Assert.Contains("player (0.00, 1.00, 0.00) health 100", Program.Status(level));
        // An unknown word must be rejected before any frame runs, so the frame counter stays
        // unchanged; the valid "w 30" is expected to advance it by 31.
        var frames = Host.Frames;
        Assert.StartsWith("unknown: jump", Program.Play(level, "w jump 30"));
        Assert.Equal(frames, Host.Frames);
        Program.Play(level, "w 30");
        Assert.Equal(frames + 31, Host.Frames);
        Assert.True(player.transform.position.z > 0.5f);
    }

    [Fact]
    public void Walk_PushesAlongTheCamera_DiagonalNotFaster_AndNoKeysNoForce()
    {
        // Diagonal input must give equal x and z and the single-key speed: with MovementSpeed 10,
        // dt 0.02 and drag 0, the magnitude is 0.2, not 0.28.
        Host.Frame(KeyCode.W, KeyCode.D);
        var v = body.velocity;
        Assert.Equal(v.x, v.z, 4);
        Assert.Equal(player.MovementSpeed * dt * (1 - body.drag * dt), v.magnitude, 4);
        Assert.True(player.PlayerModel.transform.forward.x > 0.1f);
        Assert.True(animator.GetBool("Walking"));
        // With no keys, only drag acts, scaling the previous speed by (1 - drag·dt).
        Host.Frame();
        Assert.False(animator.GetBool("Walking"));
        Assert.Equal(v.magnitude * (1 - body.drag * dt), body.velocity.magnitude, 4);
    }

    [Fact]
    public void Jump_OnlyFromTheGround_WithOneJump()
    {
        Press(KeyCode.Space);
        Assert.Equal(1, Played("JumpSFX"));
        Assert.True(body.velocity.y > 6);
        Hold(20);
        Assert.True(animator.GetBool("isOnAir"));
        var rising = body.velocity.y;
        // A mid-air press must play no sound and leave the rising speed still falling under
        // gravity.
        Press(KeyCode.Space);
        Assert.Equal(1, Played("JumpSFX"));
        Assert.True(body.velocity.y < rising);
        // Two grounded frames pass before the third press, which is expected to jump again.
        Until(player.isOnGround);
        Hold(2);
        Press(KeyCode.Space);
        Assert.Equal(2, Played("JumpSFX"));
    }

    [Fact]
    public void Attack_HitsAndKnocksBackWhatIsInReach_OncePerCooldown()
    {
        Until(() => InReach(front));
        Press(KeyCode.Mouse0);
        // One hit takes the enemy from its maximum of 30 (see the regeneration test) to 20.
        Assert.Equal(20, frontStats.Health);
        Assert.True(front.Enemyrigidbody.velocity.z > 15 && front.Enemyrigidbody.velocity.y > 5);
        Assert.True(animator.GetBool("NormalAttack"));
        // Holding the button into the next frame must not attack again within the cooldown.
        Host.Frame(KeyCode.Mouse0);
        Assert.Equal(1, Played("AttackSFX"));
    }

    [Fact]
    public void EnemyHealth_SquashesOnHit_RegeneratesAfterFiveSecondsUpToMax_AndDiesOnce()
    {
        Until(() => InReach(front));
        Press(KeyCode.Mouse0);
        Assert.NotEqual(Vector3.one, front.EnemyModel.transform.localScale);
        Assert.Equal(1, Played("TakeHitSFX"));
        // The frame counts bracket the regeneration delay: no change after 280 frames, partial
        // after 340, full 30 after 460, with the squashed scale restored.
        Hold(280);
        Assert.Equal(20, frontStats.Health);
        Hold(60);
        Assert.InRange(frontStats.Health, 21, 29.9f);
        Hold(120);
        Assert.Equal(30, frontStats.Health);
        Assert.Equal(Vector3.one, front.EnemyModel.transform.localScale);

        // A 30-point hit is expected to return false; Die is then called directly and must play
        // DieSFX once and leave two DieParticlePrefab objects.
        Assert.False(frontStats.TakeDamage(30));
        frontStats.Die();
        Assert.Equal(1, Played("DieSFX"));
        Assert.Equal(2, Count("DieParticlePrefab"));
        // The dead enemy still exists five frames later and is destroyed by frame twenty.
        Hold(5);
        Assert.True(front);
        Hold(15);
        Assert.False(front);
    }

    [Fact]
    public void Enemies_ChaseAndHitOncePerCooldown_AreKnockedBack_AndStayStillWhenDead()
    {
        var dead = level.Enemies[1];
        // An enemy set to Dead must neither hit nor move while the test waits for the others.
        dead.Enemystate = EnemyMovement.State.Dead;
        var at = dead.transform.position;
        Until(() => stats.Health < 100);
        Assert.Equal(95, stats.Health);
        // The second hit must wait out the cooldown: health stays at 95 for 50 frames.
        Hold(50);
        Assert.Equal(95, stats.Health);
        Until(() => stats.Health < 95);
        Assert.True((dead.transform.position - at).magnitude < 0.1f);

        var before = front.Enemyrigidbody.velocity;
        front.KnockBack(new Vector3(0, 10, 0));
        Host.Frame();
        // The upward change is bounded above by impulse over mass, 10 / mass, and below by 4.5.
        Assert.InRange(front.Enemyrigidbody.velocity.y - before.y, 4.5f, 10 / front.Enemyrigidbody.mass);
    }

    [Fact]
    public void PlayerDamage_DeathEffectFromHealthBeforeTheHit_ShakesOnLossOnly_AndDiesAtZero()
    {
        Until(() => stats.Health < 100);
        // The weight comes from health before the hit: 100 gives 0, and the next hit, from 95,
        // gives 0.05, that is (100 - 95) / 100.
        Assert.Equal(0, level.DeathEffect.weight);
        Host.Frame();
        Assert.NotEqual(6, level.Camera.localPosition.y, 3);
        Until(() => stats.Health < 95);
        Assert.Equal(0.05f, level.DeathEffect.weight, 4);

        // With every enemy dead, health can only rise; the camera must then stay at height 6, so
        // shake happens on loss only.
        level.Enemies.ForEach(e => e.Enemystate = EnemyMovement.State.Dead);
        Until(() => stats.Health > 90);
        for (int i = 0; i < 30; i++) {
            Host.Frame();
            Assert.Equal(6, level.Camera.localPosition.y, 4);
        }
        Assert.InRange(level.DeathEffect.weight, 0.01f, 0.1f);

        // Lethal damage must destroy the player within 20 frames; a destroyed object compares
        // false.
        stats.TakeDamage(1000);
        Hold(20);
        Assert.False(level.Player);
    }

    [Fact]
    public void PickUp_EquipsShowsSpawnsTheNextWaveAndIsRemoved_ButNotByAnEnemy()
    {
        var item = Object.FindObjectOfType<DoubleJumpItem>();
        Hold(30);
        // The item's model is expected to turn away from its start direction while idle.
        Assert.NotEqual(Vector3.forward, item.transform.children[0].forward);
        // An enemy standing on the item must not collect it.
        front.transform.position = item.transform.position;
        Hold(2);
        Assert.True(item);
        Assert.Empty(InventoryManager.Instance.Items);

        // Walking right reaches the item; pickup adds DoubleJump, reparents its model under
        // ItemHolder, activates the third enemy and keeps the fourth hidden.
        Until(() => !item, KeyCode.D);
        Assert.Equal(new[] { ItemType.DoubleJump }, InventoryManager.Instance.Items);
        Assert.Equal("ItemHolder", GameObject.all.Single(g => g.name == "DoubleJumpModel").transform.parent.gameObject.name);
        Assert.True(level.Enemies[2].gameObject.activeInHierarchy);
        Assert.False(level.Enemies[3].gameObject.activeInHierarchy);
    }

    [Fact]
    public void DoubleJumpItem_GivesOneJumpInTheAir()
    {
        Until(Equipped, KeyCode.D);
        Hold(60);
        // Ground jump, then one air jump: two sounds; a third press five frames later adds none.
        Press(KeyCode.Space);
        Hold(20);
        Press(KeyCode.Space);
        Assert.Equal(2, Played("JumpSFX"));
        Assert.True(body.velocity.y > 6);
        Hold(5);
        Press(KeyCode.Space);
        Assert.Equal(2, Played("JumpSFX"));
    }

    [Fact]
    public void WeaponItem_RaisesTheAttackPowerThatAttacksDeal()
    {
        // Walking left reaches the weapon, which raises AttackPower to 25, so a hit leaves 30 - 25
        // = 5.
        Until(Equipped, KeyCode.A);
        Assert.Equal(25, stats.AttackPower);
        Hold(10, KeyCode.W);
        Until(() => InReach(front));
        Press(KeyCode.Mouse0);
        Assert.Equal(5, frontStats.Health);
    }

    [Fact]
    public void BowlingItem_RollsOnTheGround_PinsEnemies_AndKeepsEveryHandlerOnce()
    {
        // Rolling needs the item: without it, Shift does nothing.
        Press(KeyCode.LeftShift);
        Assert.False(player.isRolling);
        Until(Equipped, KeyCode.S);
        Hold(60);
        // One sound per press proves equipping did not register the attack and jump handlers
        // twice.
        Press(KeyCode.Mouse0);
        Press(KeyCode.Space);
        Assert.Equal(1, Played("AttackSFX"));
        Assert.Equal(1, Played("JumpSFX"));
        Hold(10);
        // A roll cannot start in the air.
        Press(KeyCode.LeftShift);
        Assert.False(player.isRolling);
        Until(player.isOnGround);
        Hold(30);

        // A grounded roll sets the multiplier to 1.5, plays RollStartSFX and keeps exactly one
        // RollSFX loop while held.
        Host.Frame(KeyCode.LeftShift);
        Assert.True(player.isRolling);
        Assert.Equal(1.5f, player.MovementSpeedMultiplier);
        Assert.Equal(1, Played("RollStartSFX"));
        Hold(10, KeyCode.LeftShift, KeyCode.W);
        Assert.Equal(1, Count("RollSFX"));
        // Attacking during a roll removes the loop object and plays one attack sound.
        Hold(1, KeyCode.LeftShift, KeyCode.Mouse0);
        Assert.Equal(0, Count("RollSFX"));
        Assert.Equal(1, Played("AttackSFX"));

        // An enemy struck while rolling is pinned: PinSFX instead of TakeHitSFX, with its model
        // and collider off.
        Until(() => front.Enemystate == EnemyMovement.State.Dead, KeyCode.LeftShift);
        Assert.Equal(1, Played("PinSFX"));
        Assert.Equal(0, Played("TakeHitSFX"));
        Assert.False(front.EnemyModel.activeSelf || front.coll.enabled);
        Assert.Equal(2, Count("PinPrefab"));
        // Releasing Shift ends the roll, resets the multiplier to 1 and plays RollEndSFX.
        Host.Frame();
        Assert.False(player.isRolling);
        Assert.Equal(1, player.MovementSpeedMultiplier);
        Assert.Equal(1, Played("RollEndSFX"));
    }

    [Fact]
    public void GroundDash_SlamsDownFromTheAir_AndHitsWhatIsNearOnLanding()
    {
        var dash = player.GetComponent<GroundDash>();
        // A dash cannot start on the ground.
        Press(KeyCode.LeftControl);
        Assert.False(dash.isDashing);
        Until(() => (front.transform.position - player.transform.position).magnitude < 1.2f);
        Press(KeyCode.Space);
        Until(() => body.velocity.y < 0);
        // Starting the dash while falling sets a downward speed below -15; pressing again mid-dash
        // must not push further down.
        Host.Frame(KeyCode.LeftControl);
        Assert.True(dash.isDashing);
        var down = body.velocity.y;
        Assert.True(down < -15);
        Host.Frame();
        Host.Frame(KeyCode.LeftControl);
        Assert.True(body.velocity.y > down - 5);

        // Landing leaves two SmokePrefab objects and hits the nearby enemy for 10 with an upward
        // knock.
        Until(() => !dash.isDashing);
        Assert.Equal(2, Count("SmokePrefab"));
        Assert.Equal(20, frontStats.Health);
        Assert.True(front.Enemyrigidbody.velocity.y > 5);
    }

    [Fact]
    public void JumpPad_BouncesWhatEntersIt()
    {
        var pad = Object.FindObjectOfType<JumpPad>();
        // Walking back and left reaches the pad; the bounce is detected by upward speed over 5.
        Until(() => body.velocity.y > 5, KeyCode.S, KeyCode.A);
        Assert.Equal(1, Played("TrampolineSFX"));
        Host.Frame();
        Assert.NotEqual(Vector3.one, pad.transform.children[0].localScale);
    }

    [Fact]
    public void Unicycle_SeatsThePlayer_DrivesAndFlattens_AndSpaceDismounts()
    {
        var wide = level.WideUnicycle;
        // Walking onto the unicycle parents the player to it and plays UnicycleStart.
        Until(() => player.transform.parent, KeyCode.W, KeyCode.A);
        Assert.Equal(1, Played("UnicycleStart"));
        var start = wide.transform.position;
        Hold(20, KeyCode.W);
        Assert.True(wide.transform.position.z > start.z + 0.3f);
        // The seat keeps the player exactly 1.3 above the unicycle, with one Unicycleloop object.
        Assert.Equal(wide.transform.position + Vector3.up * 1.3f, player.transform.position);
        Assert.Equal(1, Count("Unicycleloop"));

        Until(() => (front.transform.position - wide.transform.position).magnitude < 2);
        var dying = level.Enemies[1];
        // An enemy already at zero health, placed behind the unicycle, must not be bounced, while
        // the one in front is killed and its collider disabled.
        dying.GetComponent<EntityStats>().TakeDamage(100);
        dying.transform.position = wide.transform.position - Vector3.forward;
        Host.Frame(KeyCode.W);
        Assert.Equal(EnemyMovement.State.Dead, front.Enemystate);
        Assert.False(front.coll.enabled);
        Assert.True(dying.Enemyrigidbody.velocity.y < 1);

        // Space dismounts: the parent is cleared, a strong upward speed is set, no jump sound
        // plays and the loop stops.
        Press(KeyCode.Space);
        Assert.Null(player.transform.parent);
        Assert.Equal(0, Played("JumpSFX"));
        Assert.True(body.velocity.y > 15);
        Assert.Equal(0, Count("Unicycleloop"));
    }

    [Fact]
    public void FallGravity_AddsExtraGravityOnlyWhileFalling()
    {
        Press(KeyCode.Space);
        var before = body.velocity.y;
        Host.Frame();
        // Rising: one gravity step before drag. With gravity -9.81 and dt 0.02, the change is
        // -0.196.
        Assert.Equal((before + Physics.gravity.y * dt) * (1 - body.drag * dt), body.velocity.y, 4);
        Until(() => body.velocity.y < -1);
        before = body.velocity.y;
        Host.Frame();
        // Falling adds a second gravity step, -0.392 with the same numbers.
        Assert.Equal((before + 2 * Physics.gravity.y * dt) * (1 - body.drag * dt), body.velocity.y, 4);
    }

    [Fact]
    public void DataHolders_InteractionKeepsTheLastAwakened()
    {
        var first = Interaction.Instance;
        // A new Interaction only replaces the current Instance once a frame has run.
        var second = new GameObject("Interaction2").AddComponent<Interaction>();
        Assert.Same(first, Interaction.Instance);
        Host.Frame();
        Assert.Same(second, Interaction.Instance);
    }
}
