/*
 * Static match scoring: a base of 10 scaled by a bonus for the number of matched pieces and a
 * bonus for the cascade depth, truncated to an int. The static score field is overwritten on each
 * call.
 */
using UnityEngine;

public class ScorePointController
{
#region Private Fields
    
    private static int score;

    private static int baseScore = 10;

   
    public ScorePointController()
    {
        
    }

   public static int GetPieceScore(int matchingPiecesCount, int cascadeCount)
   {
       score = (int) (baseScore   *  GetMatchingPiecesBonus(matchingPiecesCount) * GetCascadingBonus(cascadeCount));
       
       return score;
   }

   public static int GetFinalScore(int matchingPiecesCount, int cascadeCount)
   {
       
       // For example, 4 pieces at cascade 1 gives 10 × 4 × 1.2 × 1.5 = 72.
       score = (int) (baseScore * matchingPiecesCount * GetMatchingPiecesBonus(matchingPiecesCount) * GetCascadingBonus(cascadeCount));
       
       return score;

   }

   /// <summary>
   /// Counts below 3 or above 9 fall through to the top bonus of 3.5.
   /// </summary>
   private static float GetMatchingPiecesBonus(int matchingPiecesCount)
   {
       if (matchingPiecesCount == 3)
       {
           return 1.0f;
       }
       if (matchingPiecesCount == 4)
       {
           return 1.2f;
       }
       if (matchingPiecesCount == 5)
       {
           return 1.5f;
       }
       if (matchingPiecesCount == 6)
       {
           return  1.8f;
       }
       if(matchingPiecesCount == 7)
       {
           return 2.0f;
       }
       if(matchingPiecesCount == 8)
       {
           return 2.5f;
       }
       
       if(matchingPiecesCount == 9)
       {
           return 3.0f;
       }
       
       return 3.5f;

   }

   /// <summary>
   /// Any count above 2, and any negative count, gets a multiplier of 3.
   /// </summary>
   private static float GetCascadingBonus(int cascadeCount)
   {
       if(cascadeCount == 0)
       {
           return 1.0f;
       }
       else if (cascadeCount == 1)
       {
           return 1.5f;
       }
       else if (cascadeCount == 2)
       {
           return 2f;
       }

       return 3;
   }
   
#endregion
}
