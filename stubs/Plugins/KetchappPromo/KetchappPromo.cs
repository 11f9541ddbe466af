// Stand-in for the Ketchapp cross-promotion ads SDK (service): requests are only logged.
using UnityEngine;

public static class KetchappPromo
{
    public static void RequestKetchappPromo()
    {
        Debug.Log("KetchappPromo: promo requested");
    }
}
