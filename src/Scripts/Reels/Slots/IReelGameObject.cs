/*
 * Declares one slot reel. It spins with an optional target stop, delay, durations and velocity,
 * and stops by skill or to a chosen stop. It reads stop positions and replaces, attaches, adds or
 * removes symbols at an index. It also carries symbol animations, particle trails, symbol pop
 * state, and the strip's sprite names with their weight lists.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IReelGameObject
{
    void Spin();
    void Spin( int stop, float delay, float duration, bool keepSpinning );
    /// <summary>
    /// This overload adds a second duration and a velocity to the four-argument Spin.
    /// </summary>
    void Spin( int stop, float delay, float duration, float secondDuration, float velocity, bool keepSpinning );
    bool KeepSpinning { get; set; }
    void SpinToStop( int stop );
    void SkillStop();
    bool DoneSpinning();
    void ReplaceSymbolAtIndex( int idx, string spriteName );
    void AttachSymbolAtIndex( int idx, string spriteName );
    Transform GetTransformAtIndex( int idx );
    void RemoveSymbolAtIndex( int idx );
    void AddSymbolAtIndex( int idx, string spriteName );
    void DonePresentingResults();
    void SetStop(int stopIndex);
    void InitReel();
    int GetStop();
    int GetNumberOfStops();
    int Stop { get; }
    int SymbolsVisible { get; set; }
    int GetNormalizedStop();
    /// <summary>
    /// When tagName is omitted, it defaults to an empty string.
    /// </summary>
    SpriteGameObject GetGameObjectAtIndex(int idx, string tagName = "");
    void SetSymbolAnimations(Dictionary<string, SymbolAnimationSetting> symbolAnimNameDict);
    void SetSymbolParticleTrails(Dictionary<string, ParticleSystem> symbolParticleDict, Dictionary<string, ParticleSystem> symbolParticleStopDict);
    void PlaySymbolAnimation(int idx, string tagName = "");
    /// <summary>
    /// When deleteSwappedSyms is omitted, it defaults to false.
    /// </summary>
    void ResetSymbolAnimation(int idx, bool stopAllAnims, bool deleteSwappedSyms = false);
    void ReplaceSymbolPop(string name);
    int GetStopAtIndex(int idx);
    string[] SpriteArray { get; set; }
    List<int[]> SpriteWeightArray { get; set; }
    int ReelStripLengthCheat { get; set; }
    void SetSymbolPop(string symName);
    bool WillPop { get; }
    void ClearSymbolPop();
    bool ReadyToSpin();
    bool ReadyToSkillStop();
    void GotoStop(int stop);
};
