/*
 * Plays leaf particle sets that match the wind direction and stops the others. This singleton
 * listens for wind changes and game over while enabled. A direction change stops the three other
 * lists right away and starts its own list after a 2-second delay. Only one delayed start can be
 * pending, so a newer change replaces the older one. Pausing deactivates every particle object,
 * and unpausing replays the last direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeafController : GenericSingletonMonoBehaviour< LeafController >
{
    #region Fields

    [SerializeField]
    private List< ParticleSystem > upParticles = new List< ParticleSystem >();

    [SerializeField]
    private List< ParticleSystem > downParticles = new List< ParticleSystem >();

    [SerializeField]
    private List< ParticleSystem > leftParticles = new List< ParticleSystem >();

    [SerializeField]
    private List< ParticleSystem > rightParticles = new List< ParticleSystem >();

    /// <summary>
    /// The last direction passed to OnWindDirectionChanged; unpausing replays it.
    /// </summary>
    private Direction latestDirection;

    /// <summary>
    /// The single pending delayed start, or null.
    /// </summary>
    private IEnumerator psStartRoutine;

    #endregion

    #region Monobehaviours

    private void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        SessionEventController.OnWindDirectionChanged += OnWindDirectionChanged;
        UIEventController.OnGameOver += OnGameOver;
        // Stops every list when the component becomes enabled.
        OnWindDirectionChanged( Direction.Empty );
    }

    void OnDisable()
    {
        SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
        UIEventController.OnGameOver -= OnGameOver;
    }

    #region Triggers

    private void OnGameOver()
    {
        // Cancels any pending start so particles do not begin after game over.
        if ( psStartRoutine != null )
            StopCoroutine( psStartRoutine );
        OnWindDirectionChanged( Direction.Empty );
    }

    public void PauseParticles( bool paused )
    {
        upParticles.ForEach( item => {
            item.gameObject.SetActive( !paused );
        } );
        downParticles.ForEach( item => {
            item.gameObject.SetActive( !paused );
        } );
        leftParticles.ForEach( item => {
            item.gameObject.SetActive( !paused );
        } );
        rightParticles.ForEach( item => {
            item.gameObject.SetActive( !paused );
        } );

        if ( !paused )
        {
            // Unpausing re-applies the last direction, so its list restarts after the usual
            // 2-second delay.
            OnWindDirectionChanged( latestDirection );
        }
    }
    #endregion

    #region Callbacks
    private void OnWindDirectionChanged( Direction dir )
    {
        switch ( dir )
        {
            // Each direction plays the opposite-named list: N plays down, S plays up, E plays
            // left, W plays right. Any other value changes nothing, but it is still stored as the
            // latest direction.
            case Direction.Empty:
                this.StartParticles( this.upParticles, false );
                this.StartParticles( this.downParticles, false );
                this.StartParticles( this.leftParticles, false );
                this.StartParticles( this.rightParticles, false );
                break;
            case Direction.N:
                this.StartParticles( this.upParticles, false );
                this.StartParticles( this.leftParticles, false );
                this.StartParticles( this.rightParticles, false );
                StartParticles( downParticles, true );
                break;
            case Direction.S:
                this.StartParticles( this.downParticles, false );
                this.StartParticles( this.leftParticles, false );
                this.StartParticles( this.rightParticles, false );
                StartParticles( upParticles, true );
                break;
            case Direction.E:
                this.StartParticles( this.upParticles, false );
                this.StartParticles( this.downParticles, false );
                this.StartParticles( this.rightParticles, false );
                StartParticles( leftParticles, true );
                break;
            case Direction.W:
                this.StartParticles( this.upParticles, false );
                this.StartParticles( this.downParticles, false );
                this.StartParticles( this.leftParticles, false );
                StartParticles( rightParticles, true );
                break;
            default:
                break;
        }
        latestDirection = dir;
    }

    /// <summary>
    /// Stops happen at once. A start cancels any earlier pending start, so quick changes only play
    /// the newest list.
    /// </summary>
    private void StartParticles( List< ParticleSystem > psList, bool start )
    {
        if ( start )
        {
            if ( psStartRoutine != null )
                StopCoroutine( psStartRoutine );
            psStartRoutine = DoAfter( 2f, delegate {
                psList.ForEach( delegate( ParticleSystem item ) {
                    item.Play();
                } );
            } );
            StartCoroutine( psStartRoutine );
        }
        else
        {
            psList.ForEach( delegate( ParticleSystem item ) {
                item.Stop();
            } );
        }
    }

    /// <summary>
    /// Runs the action after the given delay in scaled time, unless the coroutine is stopped first.
    /// </summary>
    private IEnumerator DoAfter( float seconds, Action act )
    {
        yield return new WaitForSeconds( seconds );
        act();
    }

    #endregion
    #endregion
}
