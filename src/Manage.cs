/// <summary>
/// Lazily created singleton that holds the scene, HTTP and sound managers, which
/// VersionUpdate.Awake assigns at startup.
/// </summary>
public class Manage
{

    //manage
    public SceneManage mScene;
    public HttpManage mHttp;
    public SoundManage mSound;
    private static Manage sole;
    private Manage() {}

    public static Manage _sole
    {
        get
        {
            if (sole==null)
            {
                sole = new Manage();
            }
            return sole;
        }
    }
}
