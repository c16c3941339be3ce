/*
 * Declares a bonus round that is set up with line, bet and scatter counts, then started, given
 * music and a fade, polled for completion and simulated.
 */
using UnityEngine;

public interface IBonus
{
    void InitBonus( int numLines, int betPerLine, int numScatters );
    void StartBonus( long numHands );
    void StartMusic();
    void StartFade( float time );
    bool BonusDone( out bool win );
    Camera GetCamera();
    /// <summary>
    /// When multFeature is omitted, it defaults to false.
    /// </summary>
    long SimGame( long initialCredits, long numLines, long betPerLine, int numScatters, bool multFeature = false );
    long GetCreditsWon();
    int GetMultiplierWon();
};
