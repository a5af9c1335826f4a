// Stand-in for the iOS store's review dialog: prints the request.
public static class iOSReviewRequest
{
    public static void Request() { UnityEngine.Engine.Print("[review] in-app review requested"); }
}
