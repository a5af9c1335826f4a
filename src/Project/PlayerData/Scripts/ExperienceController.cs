/// <summary>
/// XP for the next level: level×2000 for 1–3, 5000 for 4–5, 7000 from 6, else 0.
/// </summary>
public class ExperienceController {

    public static int GetXPToNextLevel(int level){
        int returnVal = 0;
        if(level >= 6){
            returnVal = 7000;
        }
        else if(level > 3){
            returnVal = 5000;
        }
        else if(level > 0){
            returnVal = level * 2000;
        }
        return returnVal;
    }
}
