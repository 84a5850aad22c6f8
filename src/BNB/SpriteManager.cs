/*
 * Builds a name-to-sprite lookup in Awake from the serialized array, then answers lookups by name.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;

namespace BNB
{
    public class SpriteManager : Singleton<SpriteManager>
    {
        [SerializeField]
        Sprite[] sprites;

        Dictionary<string, Sprite> dicSprites = new Dictionary<string, Sprite>();

        void Awake()
        {
            for ( int i = 0; i < sprites.Length; ++i )
            {
                // When two sprites share a name, the later array entry wins: two "coin" sprites at
                // indices 2 and 5 leave index 5 in the map.
                if ( dicSprites.ContainsKey( sprites[i].name ) )
                {
                    dicSprites[sprites[i].name] = sprites[i];
                }
                else
                {
                    dicSprites.Add( sprites[i].name, sprites[i] );
                }
            }
        }

        public Sprite GetSprite( string name )
        {
            if ( dicSprites.ContainsKey( name ) )
            {
                return dicSprites[name];
            }

            // An unknown name yields null instead of throwing, so callers must check the result.
            return null;
        }
    }
}
