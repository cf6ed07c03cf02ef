// Stand-in for tk2d's tk2dSprite: a plain sprite (see tk2dBaseSprite); nothing is drawn.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}
