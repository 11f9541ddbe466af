/*
 * Picks the SD or HD resources once, on Awake, using MainLevelProvider.IsSDDevice. It then
 * instantiates that set's skin items prefab followed by its UI resources prefab from Resources.
 * Nothing in this class references the created objects afterward.
 */
using UnityEngine;
using Welnora.UI;
using Welnora.Rush.Skin;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;

namespace Welnora.Rush.Skin
{
    public class ResolutionBasedIniter : MonoBehaviour
    {
        const string UIResourcesSD = "UI/UIResourcesSD";
        const string UIResourcesHD = "UI/UIResourcesHD";

        const string SkinItemsSD = "Skins/SkinItemsSD";
        const string SkinItemsHD = "Skins/SkinItemsHD";


        void Awake()
        {
            if (MainLevelProvider.IsSDDevice())
            {
                Instantiate(Resources.Load(SkinItemsSD));
                Instantiate(Resources.Load(UIResourcesSD));
            }
            else
            {
                Instantiate(Resources.Load(SkinItemsHD));
                Instantiate(Resources.Load(UIResourcesHD));
            }
        }
    } 
}
