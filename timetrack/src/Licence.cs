namespace time.track.framework
{
    /// <summary>The service's name for the licence stand-in, track.framework.Licence.</summary>
    public class Licence : global::track.framework.Licence
    {
    }
}
