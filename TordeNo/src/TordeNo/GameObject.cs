/*
 * Implements every level object of the game as one class switched on objType: the player, ducks
 * spawned from holes, stones, bombs, lifts, enemies, doors, tubes, launchers and invisible trigger
 * areas. Loading goes from loadFromFile to objectExtraProcessing, which turns a map position into
 * a fixed-point anchor (x at the horizontal center, y at the bottom edge, 256 units per pixel) and
 * sets per-type flags. Each frame, controller() runs the player from g.keyb input, liveRat() runs
 * one duck of g.duckList, and liveObject() runs the other objects. The static
 * checkRatsGlobalProcess spawns ducks, ends the level and spaces ducks apart. All movement goes
 * through tryToMove and checkSpace, which test g.map and the non-ghost objects of
 * g.gameObjectList, and several methods rely on oldX/oldY being saved at the start of the update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;

namespace TordeNo
{
    /// <summary>
    /// The debugger view divides x and y by 256, so it shows whole-pixel positions instead of the
    /// fixed-point values the code stores.
    /// </summary>
    [DebuggerDisplay("{objType} {x/256},{y/256}")]
    class GameObject : AnimatedCharacter
    {
        /// <summary>
        /// Passed to every avancaSeq call, so each update advances an animation by 33 ms whatever
        /// time really elapsed.
        /// </summary>
        private const int MILIS_PER_FRAME = 33;
        /// <summary>
        /// 1024 units is 4 pixels. It is also half of an 8-pixel tile (2048 units), so (v +
        /// FALL_SPEED) &amp; ~2047 rounds v to the nearest tile edge: 3000 + 1024 = 4024, masked to
        /// 2048.
        /// </summary>
        private const int FALL_SPEED = 256 * 4;
        private const int MAX_FALL_HEIGHT = 60 * 4;
        /// <summary>
        /// 256 units is one pixel. The code also uses it as the pixel-to-fixed factor for punt
        /// waypoints and as the 0x100 bit when testing getAnimationFlags().
        /// </summary>
        private const int RAT_SPEED = 256;
        /// <summary>
        /// 2048 units is 8 pixels, one tile per frame. It is the step for transport travel, stone
        /// falling and each kick step.
        /// </summary>
        private const int TRANSPORT_RAT_SPEED = 512 * 4;
        /// <summary>
        /// Hard cap on ducks released per level in checkRatsOut, whatever g.nLevelDucks asks for.
        /// </summary>
        private const int MAX_RATS = 32 * 2;


        // Informacio personatge
        public int x;
        /// <summary>
        /// x is the horizontal center and y the bottom edge, both in 1/256 pixel. The occupied box
        /// spans x - width/2 to x + width/2 and y - height to y - 1.
        /// </summary>
        public int y;
        /// <summary>
        /// init normalizes this to -1 or 1. Sprites are drawn mirrored when it is -1, and walking
        /// code steps by its sign.
        /// </summary>
        public int dir;
        /// <summary>
        /// Fixed-point size, like x and y. Collision boxes use width &gt;&gt; 1 on each side of x,
        /// so an odd width loses one unit.
        /// </summary>
        public int width;
        public int height;

        /// <summary>
        /// Upward pixels moved on each jump frame, indexed by jumpIndex and shifted &lt;&lt; 8. The
        /// -1 entry ends the jump. An unobstructed jump rises 10+9+9+...+1+0 = 87 pixels before
        /// Fall starts.
        /// </summary>
        private int[] jumpArray =
        {
            10, 9, 9, 8, 8, 7, 7, 6, 5, 5, 4, 3, 3, 2, 1, 0, -1
        };
        /// <summary>
        /// Downward pixels per falling frame. controllerJumping stops advancing jumpIndex before
        /// the -1 entry, so falling speed caps at 8 pixels per frame.
        /// </summary>
        private int[] fallArray = { 1, 2, 3, 3, 4, 5, 5, 6, 7, 7, 8, -1 };
        /// <summary>
        /// -1 means grounded, and controller only enters controllerJumping when it is not -1.
        /// During the jump sequence it indexes jumpArray, otherwise fallArray. Stones reuse it as a
        /// was-falling flag.
        /// </summary>
        public int jumpIndex;

        /// <summary>
        /// -1 means the current animation picks the frame. Any other value is a fixed sprite index
        /// used by render and getSprite.
        /// </summary>
        public int staticSprite;

        /// <summary>
        /// Decremented only through loseLife. Reaching 0 sets g.gameOver.
        /// </summary>
        public int life;
        /// <summary>
        /// checkEnemies costs the player a life when overlapping any object with this flag.
        /// </summary>
        public bool deadly;
        /// <summary>
        /// Counted in controller updates: set to 120 after a hit, decremented by checkEnemies, and
        /// it makes render blink the player.
        /// </summary>
        public int tempsInvulnerable;
        /// <summary>
        /// The carried object. It is removed from g.gameObjectList while carried and added back on
        /// drop. For an EGG, liveObject adds it to g.gameObjectList once every duck is captured.
        /// </summary>
        public GameObject maleta;
        public bool grabbed;

        /// <summary>
        /// Snapshot taken by saveOldPosition at the start of controller and liveRat. It is passed
        /// to g.map.checkSpace, compared by launcher tests, and restored when a transport or kick
        /// must undo a move.
        /// </summary>
        public int oldX, oldY;

        public int casiCaicCount;

        /// <summary>
        /// 0 up, 1 right, 3 left, matching the transportDir numbering. checkDisparadorRates sets it
        /// and liveRat's Fly branch moves by it.
        /// </summary>
        public int flyDir;
        /// <summary>
        /// Snapped x of the last up launcher fired. A duck landing on that same x is not
        /// relaunched, and walking off any launcher resets it to -1.
        /// </summary>
        public int lastFlyLauncherX;
        /// <summary>
        /// 0 up, 1 right, 2 down, 3 left. (d + 2) &amp; 3 reverses it: 1 becomes 3 and 0 becomes 2.
        /// </summary>
        public int transportDir;

        /// <summary>
        /// Set when a lift carries the player, cleared by controllerJumping and by starting a jump.
        /// podemDeixarObjecte refuses drops while it is set.
        /// </summary>
        public bool onPlatform;

        /// <summary>
        /// Waypoints in pixels, already offset by the object's adjusted map position. Movement code
        /// multiplies them by RAT_SPEED to compare with fixed-point x and y.
        /// </summary>
        public Punt2D[] punt = new Punt2D[2];

        public ObjectType objType;


        /// <summary>
        /// Ghost objects are skipped by checkSpace and stuckInsideObject and cannot be picked up,
        /// so other objects pass through them.
        /// </summary>
        public bool canBeGrabbed;
        public bool isGhost;

        /// <summary>
        /// While set, controller only moves toward the target and render draws nothing.
        /// objectActivation fills the target and step so the trip takes about 60 updates.
        /// </summary>
        public bool teleportMode;
        public int teleportTargetX;
        public int teleportTargetY;
        public int teleportSpeedX;
        public int teleportSpeedY;

        /// <summary>
        /// Kept across frames and cleared at the start of each lift update instead of allocating a
        /// new list every call.
        /// </summary>
        private List<GameObject> liveObject__onPlatformList = new List<GameObject>();
        /// <summary>
        /// Climb offsets in half-pixels (&lt;&lt; 7) for processaGoingUp: 10+7+6+5+4+4-4 = 32
        /// halves, a 16-pixel step. The final 0 marks the top, where the duck steps forward.
        /// </summary>
        private int[] upArray = { 10, 7, 6, 5, 4, 4, -4, 0 };
        public bool goingUp;
        public int goingUpIndex;

        /// <summary>
        /// g.currentLevelMilis when a vertical transport last ended. checkTransportadorRates skips
        /// downward entry for 200 ms after it.
        /// </summary>
        public int lastVerticalEndTransporterUsed;

        /// <summary>
        /// Egg a duck is drawn to. processaEggCapture steers toward it, and EGG updates count how
        /// many ducks point at them.
        /// </summary>
        public GameObject capturedByObject;
        /// <summary>
        /// Set at random by separaRates. liveRat then skips the whole walking branch for that one
        /// update and clears it.
        /// </summary>
        public bool delayNextTurn;


        /// <summary>
        /// Pairs indexed by direction*2 and direction*2+1 (0 up, 1 right, 2 down, 3 left).
        /// transportadorHelper tests them when a tile has both passage properties. For example,
        /// direction 1 reads entries 2 and 3, UP_LEFT and DOWN_LEFT.
        /// </summary>
        private TileProp[] directionArray =
            {
                TileProp.RAT_PASSAGE_DOWN_RIGHT,
                TileProp.RAT_PASSAGE_DOWN_LEFT,

                TileProp.RAT_PASSAGE_UP_LEFT,                
                TileProp.RAT_PASSAGE_DOWN_LEFT,

                TileProp.RAT_PASSAGE_UP_RIGHT,
                TileProp.RAT_PASSAGE_UP_LEFT,

                TileProp.RAT_PASSAGE_UP_RIGHT,
                TileProp.RAT_PASSAGE_DOWN_RIGHT
            };

        /// <summary>
        /// y on the last grounded frame. While airborne, controller lowers it to the highest point
        /// reached, so landing measures the whole drop for fall damage and landing volume.
        /// </summary>
        public int lastStableY;
        /// <summary>
        /// Consecutive blocked walking updates while overlapping an object. After 60 the duck is
        /// pushed through instead of turning, and any successful step resets it.
        /// </summary>
        public int stuck;

        /// <summary>
        /// Fixed-point units per frame from gt.stringToPixPerFrame, used by enemies and lifts.
        /// checkSpace also uses a platform's speed to size its landing band.
        /// </summary>
        public int speed;
        /// <summary>
        /// Index, 0 or 1, of the punt waypoint a lift or ENEMY2 is heading to. It flips on arrival.
        /// </summary>
        public int currentPunt;

        /// <summary>
        /// checkSpace lets things pass up through a platform and blocks only landings within a
        /// narrow band below its top.
        /// </summary>
        public bool isPlatform;

        /// <summary>
        /// 0 until the switch is used, then 1, so objectActivation triggers a switch once.
        /// </summary>
        public int switchStatus;
        public ObjectType switchObjectType;

        public int messageNotify;

        /// <summary>
        /// Remaining kick distance in fixed point. kick(3) stores 3 &lt;&lt; 12 = 12288, which
        /// liveObject spends 2048 per frame, moving the stone 48 pixels in 6 frames.
        /// </summary>
        public int kickLen;
        public int kickDir;

        /// <summary>
        /// 768 units, 3 pixels per frame. Used for both walking and air control of the player.
        /// </summary>
        public int getCharSpeedAbs()
        {
            return (RAT_SPEED * 3);
        }

        /// <summary>
        /// Returns whatever setAnimation returns for the file.
        /// </summary>
        public bool loadSpriteData(string file)
        {
            return setAnimation(file);
        }


        // x,y are in world coordinates
        public void init(int _x, int _y, int _w, int _h, int _dir)
        {
            // Takes fixed-point position and size. Resets jumping, carrying, egg capture and
            // climbing, but leaves life, speed, flags and waypoints as they were.
            x = _x;
            y = _y;
            // Any negative value means facing left. Zero or positive means right.
            if (_dir < 0) 
                dir = -1; 
            else
                dir = 1;
            // -1 marks the object as grounded, so controller does not start in controllerJumping.
            jumpIndex = -1;

            width = _w;
            height = _h;

            staticSprite = -1;

            maleta = null;

            capturedByObject = null;
            grabbed = false;
            goingUp = false;
            lastVerticalEndTransporterUsed = 0;
        }

        /// <summary>
        /// Converts between the Anim enum and the int nSeq held by the base class. Code elsewhere
        /// still compares nSeq with raw numbers.
        /// </summary>
        public void setSeq(Anim _nSeq)
        {
            base.setSeq((int) _nSeq);
        }

        public Anim getSeq()
        {
            return (Anim) nSeq;
        }

        void setStaticSprite(int ss)
        {
            staticSprite = ss;
        }

        /// <summary>
        /// Parses an "x,y" pair with cpp.atoi and adds the offsets: "16,-40" with offsets (100,
        /// 200) gives (116, 160). Text after a second comma is ignored. A null string or one
        /// without a comma throws, which is what happens when a needed PropN header was absent.
        /// </summary>
        void getPoint2D(out Punt2D punt, string str, int offX = 0, int offY = 0)
        {
            int pointX, pointY;

            string[] tmpStrings2 = str.Split(',');

            pointX = cpp.atoi(tmpStrings2[0]);
            pointY = cpp.atoi(tmpStrings2[1]);

            punt = new Punt2D();
            punt.x = pointX + offX;
            punt.y = pointY + offY;
        }

        /// <summary>
        /// Reads header/value pairs until "EOO" or until readHeader reports a status other than
        /// KMLR_OK, then runs the type-specific setup on the collected properties. propStr keeps
        /// null for every PropN not present. Only Prop0 to Prop9 are accepted, although the array
        /// holds 16.
        /// </summary>
        public bool loadFromFile(KMLReader kml)
        {
            int intVal = 0;
            string str = "";
            string[] propStr = new string[16];
            KMLReaderStatus status;
            bool done = true;

            while (done)
            {
                // Only the header name in str is used. intVal is filled by reference but never
                // read.
                status = kml.readHeader(ref str, ref intVal);
                if (status != KMLReaderStatus.KMLR_OK)
                {
                    break;
                }
                else
                {
                    // Clearing done is what ends the loop, so an object block must end with EOO or
                    // with a reader error.
                    if (str == "EOO")
                        done = false;
                    else if (str == "type")
                    {
                        objType = (ObjectType)kml.readInteger();
                    }
                    else if (str == "pos")
                    {
                        // Pixel coordinates separated by a space. They are the object's top-left
                        // corner, and objectExtraProcessing adds half the width and the full
                        // height to reach the bottom-center anchor.
                        string[] tmpStrings = kml.readString().Split(' ');
                        x = cpp.atoi(tmpStrings[0]);
                        y = cpp.atoi(tmpStrings[1]);
                    }
                    else if (str == "Prop0")
                    {
                        propStr[0] = kml.readString();
                    }
                    else if (str == "Prop1")
                    {
                        propStr[1] = kml.readString();
                    }
                    else if (str == "Prop2")
                    {
                        propStr[2] = kml.readString();
                    }
                    else if (str == "Prop3")
                    {
                        propStr[3] = kml.readString();
                    }
                    else if (str == "Prop4")
                    {
                        propStr[4] = kml.readString();
                    }
                    else if (str == "Prop5")
                    {
                        propStr[5] = kml.readString();
                    }
                    else if (str == "Prop6")
                    {
                        propStr[6] = kml.readString();
                    }
                    else if (str == "Prop7")
                    {
                        propStr[7] = kml.readString();
                    }
                    else if (str == "Prop8")
                    {
                        propStr[8] = kml.readString();
                    }
                    else if (str == "Prop9")
                    {
                        propStr[9] = kml.readString();
                    }
                    else
                    {
                        // Any header other than the ones above aborts the whole load with an
                        // exception.
                        throw new Exception(string.Format("Error parsing object file: {0}", str));
                    }
                }
            }

            // Runs even when the loop stopped on a reader error, using whatever had been read so
            // far.
            return objectExtraProcessing(propStr);
        }
        
        /// <summary>
        /// Converts the raw top-left pixel position into per-type setup. Most types end with
        /// fixed-point x and y through init. PLAYER_START, RAT_START and RAT_END instead configure
        /// shared state in g and leave this object's x and y in pixels. Unknown types are left as
        /// read, and the method always returns true.
        /// </summary>
        bool objectExtraProcessing(string[] propStr)
        {
            switch (objType)
            {
                case ObjectType.PLAYER_START:
                    {
                        // Moves to the bottom center of a 14x32-pixel box placed at pos: pos (100,
                        // 40) puts g.krusty at (108, 56) pixels, that is (27648, 14336) in fixed
                        // point. This object itself is not set up. levelIniX/Y keep pixel values,
                        // which checkRatsIn compares with the player's position when ending the
                        // level.
                        x += 8;
                        y += 16;
                        int pos = cpp.atoi(propStr[0]);
                        g.krusty.init(x * 256, y * 256, 14 * 256, 32 * 256, pos != 0 ? 1 : -1);
                        g.levelIniX = x;
                        g.levelIniY = y;
                    }
                    break;

                case ObjectType.RAT_START:
                    {
                        x += 8;
                        y += 16;
                        // Spawn holes keep pixel positions. checkRatsOut visits them round-robin
                        // in the order they were loaded.
                        RatHole newRatHole = new RatHole();
                        newRatHole.x = x;
                        newRatHole.y = y;
                        newRatHole.dir = cpp.atoi(propStr[0]) != 0 ? 1 : -1;
                        g.ratHole.Add(newRatHole);
                    }
                    break;

                case ObjectType.RAT_END:
                    {
                        x += 8;
                        y += 16;
                        g.ratEndHole.x = x;
                        g.ratEndHole.y = y;

                        // Prop0 is the number of ducks to release. A value that is not positive
                        // falls back to 8.
                        g.nLevelDucks = cpp.atoi(propStr[0]);
                        
                        if (!(g.nLevelDucks > 0))
                            g.nLevelDucks = 8;
                    }
                    break;

                case ObjectType.PEDRA_AGAFABLE:
                    {
                        // setupGenericObject16x16 applies its own +8/+16 offsets to the raw
                        // position and sets canBeGrabbed, so these cases only pick a sprite index.
                        setupGenericObject16x16(x, y, 0, objType);
                    }
                    break;

                case ObjectType.PEDRA_NO_AGAFABLE:
                    {
                        // Cannot be carried, but objectActivation can kick it and liveObject makes
                        // it fall.
                        setupGenericObject16x16(x, y, 19, objType);
                        canBeGrabbed = false;
                    }
                    break;

                case ObjectType.UL_TUBE:
                    setupGenericObject16x16(x, y, 1, objType);
                    break;
                case ObjectType.UR_TUBE:
                    setupGenericObject16x16(x, y, 2, objType);
                    break;
                case ObjectType.DL_TUBE:
                    setupGenericObject16x16(x, y, 3, objType);
                    break;
                case ObjectType.DR_TUBE:
                    setupGenericObject16x16(x, y, 4, objType);
                    break;
                case ObjectType.VERTICAL_TUBE:
                    setupGenericObject16x16(x, y, 17, objType);
                    break;
                case ObjectType.HORIZONTAL_TUBE:
                    setupGenericObject16x16(x, y, 18, objType);
                    break;
                case ObjectType.THROW_UP:
                    setupGenericObject16x16(x, y, 6, objType);
                    break;
                case ObjectType.THROW_RIGHT:
                    setupGenericObject16x16(x, y, 7, objType);
                    break;
                case ObjectType.THROW_DOWN:
                    setupGenericObject16x16(x, y, 8, objType);
                    break;
                case ObjectType.THROW_LEFT:
                    setupGenericObject16x16(x, y, 9, objType);
                    break;

                // setupGenericObject16x16 sets sprite 10, which is immediately cleared so the bomb
                // draws from its animation, starting in Fall.
                case ObjectType.BOMB:
                    setupGenericObject16x16(x, y, 10, objType);
                    setStaticSprite(-1);
                    setSeq(Anim.Fall);
                    break;

                case ObjectType.CARGOL:
                    {
                        // Ghost, so it never blocks movement. grabMoney collects it on contact.
                        setupGenericObject16x16(x, y, 20, objType);
                        canBeGrabbed = false;
                        isGhost = true;
                    }
                    break;

                case ObjectType.EGG:
                    {
                        // Ghost, so ducks walk into it and checkEggCapture can record the capture.
                        setupGenericObject16x16(x, y, 24, objType);
                        isGhost = true;
                    }
                    break;

                case ObjectType.NOTIFY:
                    // Invisible 32x8 area. Prop0 gives the message number.
                    setupGenericInvisibleObject(x, y, objType);
                    messageNotify = cpp.atoi(propStr[0]);
                    isGhost = true;
                    break;

                case ObjectType.SWITCH:
                    // The point is read before setupGenericInvisibleObject turns x and y into
                    // fixed point, so the offset is in raw pixels. Swapping the two calls would
                    // add fixed-point values to a pixel offset.
                    getPoint2D(out punt[0], propStr[0], x, y);
                    setupGenericInvisibleObject(x, y, objType);
                    break;

                case ObjectType.SHOP:
                    setupGenericInvisibleObject(x, y, objType);
                    break;

                case ObjectType.TELEPORT:
                    // Same order rule as SWITCH. punt[0] is the destination in pixels, which
                    // objectActivation multiplies by RAT_SPEED. The trigger area is 32x16.
                    getPoint2D(out punt[0], propStr[0], x, y);
                    setupGenericInvisibleObject(x, y, objType,32, 16);
                    break;

                case ObjectType.ENEMY1:
                    {
                        // A 16x32 box, so the anchor is pos plus half the width and the full
                        // height. The waypoints are offset from this adjusted pixel position.
                        x += 8;
                        y += 16 * 2;

                        for (int i = 0; i < 2; ++i)
                        {
                            getPoint2D(out punt[i], propStr[i], x, y);
                        }

                        init(x * 256, y * 256, 16 * 256, 32 * 256, 1);
                        attachMSP(g.krustyAnimation);
                        setSeq(Anim.Walk);
                        isGhost = true;
                        deadly = true;

                        // Prop2 gives the speed and Prop3 the starting facing, which overrides the
                        // 1 that init just set. Only the x of the two waypoints matters for this
                        // walker.
                        speed = gt.stringToPixPerFrame(propStr[2]);
                        dir = cpp.atoi(propStr[3]) != 0 ? 1 : -1;
                    }
                    break;

                case ObjectType.ENEMY2:
                    {
                        x += 8;
                        // 16x16 mover that travels vertically between the y of its two waypoints.
                        // Unlike a lift, it carries nothing.
                        y += 8;

                        for (int i = 0; i < 2; ++i)
                        {
                            getPoint2D(out punt[i], propStr[i], x, y);
                        }

                        init(x * 256, y * 256, 16 * 256, 16 * 256, 1);
                        attachMSP(g.objects1Anim);
                        setSeq(Anim.Walk);
                        isGhost = true;
                        deadly = true;

                        speed = gt.stringToPixPerFrame(propStr[2]);
                    }
                    break;

                case ObjectType.DOOR_BLUE:
                case ObjectType.DOOR_RED:
                case ObjectType.DOOR_GREEN:
                    {
                        // 16x48 pixel doors with no animation attached. They are not ghosts, so
                        // checkSpace treats them as walls until a switch removes their type.
                        x += 8;
                        y += 16 * 3;
                        init(x * 256, y * 256, 16 * 256, 16 * 3 * 256, 1);
                        attachMSP(null);
                        if (objType == ObjectType.DOOR_BLUE)
                            setStaticSprite(14);
                        else if (objType == ObjectType.DOOR_RED)
                            setStaticSprite(15);
                        else
                            setStaticSprite(16);
                    }
                    break;

                case ObjectType.LIFT1:
                    {
                        // 32x8 platform, so the anchor offsets are half the width and the full
                        // height. liveObject moves it between the two waypoint heights and carries
                        // the player.
                        x += 16;
                        y += 8;

                        for (int i = 0; i < 2; ++i)
                        {
                            getPoint2D(out punt[i], propStr[i], x, y);
                        }

                        init(x * 256, y * 256, 32 * 256, 8 * 256, 1);
                        attachMSP(gt.getObjectsMSP());
                        setStaticSprite(5);
                        speed = gt.stringToPixPerFrame(propStr[2]);
                        currentPunt = 0;

                        isPlatform = true;
                    }
                    break;
            }
            return true;
        }


        // x,y are in world coordinates
        public void render()
        {
            // Draws the object at pixel position (x >> 8) minus the camera. A static sprite takes
            // priority over the animation frame, and the sprite is mirrored when dir is -1.
            int n;
            float scale = 10;
            Color col = new Color(Color.White, 255);

            // Objects in teleport transit are not drawn at all.
            if (teleportMode)
                return;

            if (staticSprite != -1)
                n = staticSprite;
            else
                n = getMacroSpriteIndex();

            int myX = x >> 8;
            int myY = y >> 8;

            myX -= (int)g.cameraPos.X;
            myY -= (int)g.cameraPos.Y;

            // enemy blink
            unchecked
            {
                if (objType == ObjectType.ENEMY1 || objType == ObjectType.ENEMY2)
                {
                    // Pulses green and blue between 0 and 256 over each 512 ms, so enemies fade
                    // between red and white. At 488 ms the value is |488 - 255| = 233, almost
                    // white. At 255 ms it is 0, pure red. The one value 256, at remainder 511,
                    // wraps to 0 in the byte cast.
                    int i = g.tordeNoTime.totalMilis % 512;
                    i -= 255;
                    if (i < 0)
                        i = -i;
                    col = new Color(255, (byte)i, (byte)i);
                }
            }

            if (this == g.krusty)
            {
                // For the first 90 of the 120 invulnerable updates, 3 of every 8 are drawn
                // half-transparent black. In the last 30 it is 2 of every 4, so the blinking
                // speeds up before protection ends.
                if (tempsInvulnerable > 0)
                {
                    col = Color.White;
                    if (tempsInvulnerable > 30)
                    {
                        if ((tempsInvulnerable & 7) < 3)
                            col = new Color(0, 0, 0, 128);
                    }
                    else
                    {
                        if ((tempsInvulnerable & 3) < 2)
                            col = new Color(0, 0, 0, 128);
                    }
                }
            }

            bool flippedX = (dir == -1);

            g.mspMan.render(g.gameSpriteBatch, animation, n, myX, myY, scale, flippedX, col);
        }

        private void saveOldPosition()
        {
            oldX = x;
            oldY = y;
        }

        /// <summary>
        /// Returns false if the box would hit the map or any solid object. The map test goes to
        /// g.map.checkSpace with oldX/oldY. The object test uses the box x ± w/2 by y - h to y - 1
        /// with strict comparisons, so boxes that only touch do not collide. dx and dy are the
        /// attempted motion and matter only for platforms.
        /// </summary>
        private bool checkSpace(int x, int y, int w, int h, int dx = 0, int dy = 0)
        {
            bool result;

            int myX1 = x - (w >> 1);
            int myY1;
            int myX2 = x + (w >> 1);
            int myY2;

            myY1 = y - h;
            myY2 = y - 1;

            result = g.map.checkSpace(x, y, width, height, oldX, oldY);
            if (!result)
                return false;

            for (int i = 0; i < g.gameObjectList.Count(); ++i)
            {
                if (g.gameObjectList[i].isGhost)
                    continue;
                if (g.gameObjectList[i] == this)
                    continue;
                // Bombs and lifts block only the player object. Every other object moves through
                // them.
                if (g.gameObjectList[i].objType == ObjectType.BOMB || g.gameObjectList[i].objType == ObjectType.LIFT1)
                {
                    if (this == g.krusty)
                    {
                    }
                    else
                        continue;
                }

                int otherMyX1 = g.gameObjectList[i].x - (g.gameObjectList[i].width >> 1);
                int otherMyY1;
                int otherMyX2 = g.gameObjectList[i].x + (g.gameObjectList[i].width >> 1);
                int otherMyY2;

                otherMyY1 = g.gameObjectList[i].y - g.gameObjectList[i].height;
                otherMyY2 = g.gameObjectList[i].y - 1;

                if (otherMyX1 < myX2 && otherMyX2 > myX1
                    && otherMyY1 < myY2 && otherMyY2 > myY1)
                {
                    // A platform never stops upward motion. Otherwise it blocks only when this
                    // box's bottom has sunk into the platform's top by less than speed*2 + dy.
                    // With lift speed 256 and a 640-unit fall the band is 1152 units, so landings
                    // are caught even when the lift rose into the faller that frame.
                    if (g.gameObjectList[i].isPlatform)
                    {
                        if (dy < 0)
                            continue;

                        int myIntersectionY = myY2 - otherMyY1;
                        if (myIntersectionY > 0 && myIntersectionY < g.gameObjectList[i].speed*2 + dy)
                            return false;
                    }
                    else
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only a low byte of exactly 1 or 255 is corrected: y = 0x3001 becomes 0x3000 and 0x2FFF
        /// becomes 0x3000. Any other fractional part is left alone.
        /// </summary>
        private void adjustXY()
        {
            // adjust coordinates to avoid getting stuck on floor/walls
            if ((x & 255) == 1)
                x--;
            if ((x & 255) == 255)
                x++;
            if ((y & 255) == 1)
                y--;
            if ((y & 255) == 255)
                y++;
        }

        private bool isResting()
        {
            // Stay and the edge-balance sequence both count as standing still, which lets
            // controller switch to Walk at once and lets checkRatsIn end the level.
            if (nSeq == (int)Anim.Stay)
                return true;
            else if (nSeq == (int)Anim.borde)
                return true;
            return false;
        }
        
        // returns 1 if could move all the vector
        private int tryToMove(int dx, int dy)
        {
            // Moves for real. Use the three-argument form to only probe.
            return tryToMove(dx, dy, false);
        }

        /// <summary>
        /// If the whole vector fits, it moves and returns 1. Otherwise it halves dx and dy
        /// repeatedly, keeping each half that fits from the accumulated position, so the object
        /// slides as close to the obstacle as single units allow, and returns 0 even after a
        /// partial move. With dontMove set it only reports the result and x and y stay untouched.
        /// </summary>
        private int tryToMove(int dx, int dy, bool dontMove)
        {
            int lastGoodDx = 0;
            int lastGoodDy = 0;
            int myX = x;
            int myY = y;

            bool success = checkSpace(x + dx, y + dy, width, height, dx, dy);
            if (success)
            {
                if (!dontMove)
                {
                    x += dx;
                    y += dy;
                    adjustXY();
                }
                return 1;
            }

            for (;;)
            {
                dx >>= 1;
                dy >>= 1;

                // The shift is arithmetic, so positive steps shrink to 0 and negative ones to -1.
                // Either value equals its own half, which ends the search.
                if (dx == (dx >> 1) && dy == (dy >> 1))
                {
                    break; // early exit, 1 step already checked
                }

                success = checkSpace(myX + dx, myY + dy, width, height, dx, dy);
                if (success)
                {
                    myX += dx;
                    myY += dy;
                }

                lastGoodDx = dx;
                lastGoodDy = dy;
            }

            // The smallest step is retried once from the final position before the result is
            // stored.
            success = checkSpace(myX + lastGoodDx, myY + lastGoodDy, width, height, 0, 0);
            if (success)
            {
                myX += lastGoodDx;
                myY += lastGoodDy;
            }

            if (!dontMove)
            {
                x = myX;
                y = myY;
                adjustXY();
            }
            return 0;
        }

        /// <summary>
        /// Chooses the resting pose from two probes 1/16 pixel below. If straight down is free, the
        /// object is still airborne and gets plain Stay. If down a third of its width ahead is free
        /// (about 4.7 pixels for a 14-pixel-wide player), it stands at an edge and gets borde,
        /// whose animation is advanced if already playing.
        /// </summary>
        private void setRestSeq()
        {
            int dx = width / 3;
            if (dir == -1)
                dx = -dx;

            int dy = 16;
            int success = tryToMove(0, dy, true);
            // Potser encara estem caient
            if (success != 0)
            {
                setSeq(Anim.Stay);
                return;
            }

            // comprovar si som sobre l'abim
            success = tryToMove(dx, dy, true);
            if (success != 0)
            {
                // Apuntat de caure o sobre l'abim
                if (getSeq() == Anim.borde)
                {
                    avancaSeq(MILIS_PER_FRAME);
                }
                else
                {
                    setSeq(Anim.borde);
                    casiCaicCount = 0;
                }
            }
            else
                setSeq(Anim.Stay);
        }

        /// <summary>
        /// True when the two boxes overlap horizontally (strictly) and the other's bottom is within
        /// one pixel (256 units) of this object's top. For example, a lift at y 10000 with height
        /// 2048 has its top at 7952, so a player at y 8100 gives a difference of 148 and counts as
        /// riding it.
        /// </summary>
        private bool isOverMe(GameObject other)
        {
            int myX1 = x - (width / 2);
            int myX2 = x + (width / 2);
            int otherX1 = other.x - (other.width / 2);
            int otherX2 = other.x + (other.width / 2);

            // For the object to be on top of me, we need X intersections
            if (!(myX1 < otherX2))
                return false;
            if (!(myX2 > otherX1))
                return false;

            // .. and be less than 1 pixel away in the Y
            int diff = other.y - (y - height);
            if (Math.Abs(diff) < 256)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Per-frame update for non-duck objects, by type. It returns false only when a bomb has
        /// exploded or an egg has released its object, and true in every other case, including
        /// types with no behavior here.
        /// </summary>
        public bool liveObject()
        {
            int oldX;
            int oldY;

            if (objType == ObjectType.PEDRA_NO_AGAFABLE)
            {
                oldX = x;
                oldY = y;

                // caiem si no estem sobre res
                if (tryToMove(0, 16, true) == 1)
                {
                    jumpIndex = 1;
                    y += TRANSPORT_RAT_SPEED;
                    kickLen = 0; // si estem al vuit aturem la patada
                }
                else
                {
                    // The landing sound plays once, on the first supported frame after falling.
                    if (jumpIndex == 1)
                        Sound.playSfx(g.sfx.soundStone1);
                    jumpIndex = 0;
                }

                // processar colisions amb altres objectes
                // les pedres tenen l'opcio de que si les dones patades, aplasten els altres objectes
                if (kickLen != 0)
                {
                    if (kickDir < 0)
                        x -= TRANSPORT_RAT_SPEED;
                    else
                        x += TRANSPORT_RAT_SPEED;
                    kickLen -= TRANSPORT_RAT_SPEED;

                    if (!checkSpace(x, y, width, height, 0, 0))
                    {
                        // Hem topat amb algo, aturar per evitar problemes raros
                        x = oldX;
                        y = oldY;
                        kickLen = 0;
                    }
                }

                return true;
            }
            else if (objType == ObjectType.LIFT1)
            {
                List < GameObject> onPlatformList = liveObject__onPlatformList;
                onPlatformList.Clear();
                oldX = x;
                oldY = y;

                // The player is captured before the lift moves so it can be shifted by the same
                // delta afterwards. Only g.krusty is ever carried.
                if (isOverMe(g.krusty))
                {
                    onPlatformList.Add(g.krusty);
                }

                // Moves toward the target waypoint's height. On reaching or passing it, y is
                // clamped to the target and the other waypoint becomes the target. For example,
                // from 100 pixels (25600) toward 60 pixels (15360) at speed 512, it takes 20
                // frames to arrive.
                if (y > punt[currentPunt].y * RAT_SPEED)
                {
                    y -= speed;
                    if (!(y > punt[currentPunt].y*RAT_SPEED))
                    {
                        y = punt[currentPunt].y*RAT_SPEED;
                        ++currentPunt;
                        if (currentPunt == 2)
                            currentPunt = 0;
                    }
                }
                else
                {
                    y += speed;
                    if (!(y < punt[currentPunt].y*RAT_SPEED))
                    {
                        y = punt[currentPunt].y*RAT_SPEED;
                        ++currentPunt;
                        if (currentPunt == 2)
                            currentPunt = 0;
                    }
                }

                for (int i = 0; i < onPlatformList.Count(); ++i )
                {
                    // The rider gets exactly the lift's displacement without its own collision
                    // check, and onPlatform blocks dropping items while riding.
                    onPlatformList[i].x += x - oldX;
                    onPlatformList[i].y += y - oldY;
                    onPlatformList[i].onPlatform = true;
                }

                return true;
            }
            else if (objType == ObjectType.BOMB)
            {
                // Sequence numbers are compared raw. 0 runs until its end and then becomes Fall. 1
                // and 2 are the countdown phases: the 0x100 animation flag triggers the tick
                // sound, and the end of the sequence explodes the bomb.
                avancaSeq(MILIS_PER_FRAME);

                // manejem estat
                if (nSeq == 0) // encara cap dalt
                {
                    if (endSeq())
                        setSeq(Anim.Fall);
                }

                if (nSeq == 1 || nSeq == 2)
                {
                    if ((getAnimationFlags() & RAT_SPEED) != 0)
                        Sound.playSfx(g.sfx.soundBombCountdown);

                    if (endSeq())
                    {
                        // x >> 11 turns fixed point into an 8-pixel tile index: x = 40960 (160
                        // pixels) is tile 20.
                        Explosion.addTileFromBombExplosion(x >> 11, y >> 11);
                        g.nBombsExplodedThisLevel++;
                        Sound.playSfx(g.sfx.soundExplosion1);
                        return false;
                    }
                }

                return true;
            }
            else if (objType == ObjectType.ENEMY1)
            {
                // Walks at speed and reverses when blocked. It also turns back only once it is
                // beyond both waypoints: with limits at 50 and 150 pixels, reaching 151 sets dir
                // -1 and dropping below 50 sets dir 1, so it patrols between them.
                avancaSeq(MILIS_PER_FRAME);
                
                int dist;
                if (dir > 0)
                    dist = speed;
                else
                    dist = -speed;

                int rst = tryToMove(dist, 0);
                if (rst == 0)
                    dir = -dir;

                // prevent rat from getting stuck in patrol limits
                if (x < punt[0].x * RAT_SPEED && x < punt[1].x * RAT_SPEED)
                    dir = 1;
                if (x > punt[0].x * RAT_SPEED && x > punt[1].x * RAT_SPEED)
                    dir = -1;

                return true;
            }
            else if (objType == ObjectType.ENEMY2)
            {
                // Same waypoint logic as the lift. It moves y directly, with no collision test.
                avancaSeq(MILIS_PER_FRAME);

                oldX = x;
                oldY = y;

                if (y > punt[currentPunt].y * RAT_SPEED)
                {
                    y -= speed;
                    if (!(y > punt[currentPunt].y * RAT_SPEED))
                    {
                        y = punt[currentPunt].y * RAT_SPEED;
                        ++currentPunt;
                        if (currentPunt == 2)
                            currentPunt = 0;
                    }
                }
                else
                {
                    y += speed;
                    if (!(y < punt[currentPunt].y * RAT_SPEED))
                    {
                        y = punt[currentPunt].y * RAT_SPEED;
                        ++currentPunt;
                        if (currentPunt == 2)
                            currentPunt = 0;
                    }
                }

                return true;
            }
            else if (objType == ObjectType.EGG)
            {
                // Acts only after all ducks are out. It counts ducks captured by this egg and by
                // other eggs.
                if (g.allRatsOut)
                {
                    int captured = 0;
                    int capturedOtherEgg = 0;
                    for (int i = 0; i < g.duckList.Count(); ++i)
                    {
                        if (g.duckList[i].capturedByObject == this)
                            captured++;
                        if (g.duckList[i].capturedByObject != this && g.duckList[i].capturedByObject != null)
                            capturedOtherEgg++;
                    }
                    // Every duck held by this egg releases the carried object and removes the egg.
                    // An empty g.duckList also satisfies this test.
                    if (captured == g.duckList.Count)
                    {
                        g.gameObjectList.Add(maleta);
                        return false;
                    }

                    // When ducks are split between this egg and another, every capture is cleared,
                    // so the ducks stop being drawn to any egg.
                    if (captured > 0 && capturedOtherEgg > 0)
                    {
                        foreach (GameObject o in g.duckList)
                        {
                            o.capturedByObject = null;
                        }
                    }
                }
            }

            return true;
        }

        public int getSprite()
        {
            // Same choice as render: the static sprite wins over the animation frame.
            if (staticSprite != -1)
                return staticSprite;
            return getMacroSpriteIndex();
        }

        /// <summary>
        /// Releases at most one duck per call. Releases are paced so the count never exceeds the
        /// seconds elapsed in the level, or half-seconds when the level has more than 25 ducks. For
        /// example, 12 ducks at 3500 ms allow 3. Once the released count reaches g.nLevelDucks,
        /// g.allRatsOut is set.
        /// </summary>
        static void checkRatsOut()
        {
            // The index is advanced after a spawn and wrapped here on the next call, so the holes
            // are used round-robin.
            if (g.currentHole >= g.ratHole.Count())
                g.currentHole = 0;

            if(g.ratsOut >= g.nLevelDucks)
            {
                g.allRatsOut = true;
                return;
            }

            // Without holes nothing spawns, and g.allRatsOut only becomes true once enough ducks
            // are counted out.
            if (g.ratHole.Count() == 0)
                return;

            int theMilis = g.currentLevelMilis;
            if (g.nLevelDucks > 25) // too fast?
                theMilis /= 500;
            else // Enough time to all ducks
                theMilis /= 1000;

            if (theMilis <= g.ratsOut)
                return;

            if (g.ratsOut >= MAX_RATS)
                return;

            int currentHole = g.currentHole;
            var rat = new GameObject();
            // A 16x16-pixel duck at the hole's pixel position, scaled to fixed point, facing the
            // hole's direction. It starts in duckAppear and liveRat holds it there until that
            // sequence ends.
            rat.init(g.ratHole[currentHole].x * 256, g.ratHole[currentHole].y * 256, 16 * 256, 16 * 256, g.ratHole[currentHole].dir);
            rat.setAnimation(g.ratAnimation);
            rat.setSeq(Anim.duckAppear);
            g.duckList.Add(rat);
            g.ratsOut++;
            g.currentHole++;
        }

        /// <summary>
        /// Ends the level once at least one duck has been released and g.duckList is empty, with
        /// the player resting within 10 pixels horizontally and 2 pixels vertically of
        /// levelIniX/levelIniY. Progress is then raised and saved.
        /// </summary>
        static void checkRatsIn()
        {
            if (g.endingLevel)
                return;

            if (g.ratsOut <= 0)
                return;

            // check if there are rats not yet rescued
            if (g.duckList.Count() > 0)
                return;

            // check we are near end ris
            int dx = (g.krusty.x >> 8) - g.levelIniX;
            if (dx < 0) dx = -dx;
            int dy = (g.krusty.y >> 8) - g.levelIniY;
            if (dy < 0) dy = -dy;
            if (dy > 2)
                return;
            if (dx > 10)
                return;

            // finish level!
            if (!g.krusty.isResting())
                return;
            g.krusty.dir = 1;

            g.endingLevel = true;
            g.fadeout = 0;

            // The level number is world*8 + sublevel: world 2, sublevel 3 is 19, so beatenLevels
            // 19 becomes 20 and is saved. A higher stored value is left as it is.
            if (g.progress.beatenLevels <= (g.currentWorld * 8 + g.currentSubLevel))
            {
                g.progress.beatenLevels = (g.currentWorld * 8 + g.currentSubLevel + 1);
                GameStorage.saveData();
            }

            return;
        }

        /// <summary>
        /// For each pair of ducks facing the same way within 16 pixels (Manhattan distance), it
        /// picks the one behind: for ducks moving left, the one further right, with ties going to
        /// the earlier duck. That duck skips its next walking update with a chance of 4 in 128, or
        /// 1 in 128 on levels 42 and 55, which spreads clumped ducks apart.
        /// </summary>
        static void separaRates()
        {
            for (int i = 0; i < g.duckList.Count(); ++i)
            {
                for (int j = i + 1; j < g.duckList.Count(); ++j)
                {
                    if (g.duckList[j].dir != g.duckList[i].dir)
                        continue;
                    int dist = cpp.abs(g.duckList[i].x - g.duckList[j].x) + cpp.abs(g.duckList[i].y - g.duckList[j].y);
                    if (dist > RAT_SPEED * 16)
                        continue;

                    int turner = i;

                    if (g.duckList[i].dir < 0)
                        if (g.duckList[i].x < g.duckList[j].x)
                            turner = j;
                    if (g.duckList[i].dir > 0)
                        if (g.duckList[i].x > g.duckList[j].x)
                            turner = j;

                    int chance = 4;
                    if (g.currentLevel == 42 || g.currentLevel == 55)
                        chance = 1;
                    if ((cpp.rand() & 127) < chance)
                        g.duckList[turner].delayNextTurn = true;
                }
            }
        }

        /// <summary>
        /// Applies only in the Transport sequence. Every passage tile overlapping the duck's box is
        /// drawn again from its tileset, with the source cell shifted within its 16-pixel group
        /// depending on the passage kind and on whether the tile is in the duck's own column or
        /// row.
        /// </summary>
        public void fixTransportRender()
        {
            List<TileListItem> tileList = new List<TileListItem>();

            if (nSeq != (int)Anim.Transport)
                return;

            tileList = g.map.getTileList(x - (width >> 1), y - height, width, height, false);
            for (int i = 0; i < tileList.Count(); ++i )
            {
                int x, y, offX, offY;
                TileData tile;
                TileLayer layer = g.map.layerList[tileList[i].nLayer];

                x = tileList[i].posX;
                y = tileList[i].posY;

                // A 2-bit value starting at the horizontal passage property: 1 and 2 select the
                // column/row variants below, and 3 only shifts right by 16.
                uint transportProp = layer.getTileProperty(x, y, (int)TileProp.HORIZONTAL_RAT_PASSAGE,2);
                if (transportProp == 0)
                    continue;
                tile = layer.getTileAt(x, y);
                if (tile.bmpID == 255)
                    continue;

                // The tile index holds the tileset column in its low byte and the row in its high
                // byte, each multiplied by 8 to get source pixels.
                offX = (tile.index & 255) * 8;
                offY = (tile.index >> 8) * 8;

                if (transportProp == 1)
                {
                    int xx = this.x >> 11;
                    if(x != xx)
                        offX = (offX & (~15)) + 16;
                    else
                        offX = (offX & (~15)) + 24;
                }
                else if(transportProp==2)
                {
                    offX += 16;
                    int yy = this.y >> 11;
                    if (y != yy - 1)
                        offY = (offY & (~15));
                    else
                        offY = (offY & (~15)) + 8;
                }
                else if(transportProp==3)
                {
                    offX += 16;
                }

                // In the atlas each 8-pixel cell sits in a 10-pixel slot with a 1-pixel border, so
                // source offset 24 becomes 3*10 + 1 = 31.
                var scr = g.game.gameToScreen(new Vector2(x * 8, y * 8), true);
                g.gameSpriteBatch.Draw(
                    g.map.bmpList[tile.bmpID].tex,
                    new Rectangle((int)scr.X, (int)scr.Y, 8, 8),
                    new Rectangle(offX / 8 * 10 + 1, offY / 8 * 10 + 1, 8, 8),
                    Color.White
                    );
            }
        }

        /// <summary>
        /// Tests three launcher positions in order (left, right, under the feet) and fires at most
        /// one, returning the new flyDir or -1. A launcher counts only when exactly two tiles in
        /// its probe strip have the property. Firing snaps the duck to the 8-pixel grid and starts
        /// Fly.
        /// </summary>
        int checkDisparadorRates(bool justLanded)
        {
            List<TileListItem> tileList;

            // left? El tile s'ha de comparar amb yis, xif
            tileList = g.map.getTileList(x - RAT_SPEED * 9, y - RAT_SPEED * 16, RAT_SPEED, RAT_SPEED * 16, false);
            int isLaunched = comptaDisparadors(tileList, TileProp.LAUNCH_RIGHT);
            if (isLaunched == 2)
            {
                bool isCollision = false;
                if (y != oldY)
                {
                    // Vertical motion counts only when y, y - 1 or y + 1 is in a different 8-pixel
                    // row than oldY, and the row holding the duck's rounded vertical center is
                    // odd.
                    if (((y >> 11) != (oldY >> 11)) || ((y - 1) >> 11) != (oldY >> 11) ||
                        ((y + 1) >> 11) != (oldY >> 11))
                    {
                        int xx = y - (height / 2);
                        xx = (xx + FALL_SPEED) >> 11;
                        if ((xx & 1) == 1)
                            isCollision = true;
                    }
                }
                if (x != oldX)
                    isCollision = true;

                if (isCollision)
                {
                    // Make it 'clip' to 8x8 grid
                    y = (y + FALL_SPEED) & (~2047);
                    x = (x + FALL_SPEED) & (~2047);

                    flyDir = 1; // aixo nomes vol dir si estem disparant
                    dir = 1;
                    setSeq(Anim.Fly);
                    return flyDir;
                    // Si estic mirant cap a l'esquerra i intersecto el 
                    // disparador, me'n vaig cap a la dreta, i l'anim s'arregla sola
                }
            }

            // right?
            tileList = g.map.getTileList(x + RAT_SPEED * 8, y - RAT_SPEED * 16, RAT_SPEED, RAT_SPEED * 16, false);
            isLaunched = comptaDisparadors(tileList, TileProp.LAUNCH_LEFT);
            if (isLaunched == 2)
            {
                bool isCollision = false;
                if (y != oldY)
                {
                    if (((y >> 11) != (oldY >> 11)) || ((y + 1) >> 11) != (oldY >> 11) ||
                        ((y - 1) >> 11) != (oldY >> 11))
                    {
                        int xx = y - (height / 2);
                        xx = (xx + FALL_SPEED) >> 11;
                        if ((xx & 1) == 1)
                            isCollision = true;
                    }
                }
                if (x != oldX)
                    isCollision = true;

                if (isCollision)
                {
                    // Make it 'clip' to 8x8 grid
                    y = (y + FALL_SPEED) & (~2047);
                    x = (x + FALL_SPEED) & (~2047);

                    flyDir = 3; // aixo nomes vol dir si estem disparant
                    dir = -1;
                    setSeq(Anim.Fly);
                    return flyDir;
                }
            }

            // up?
            tileList = g.map.getTileList(x - FALL_SPEED, y - 0, RAT_SPEED * 9, FALL_SPEED, false);
            isLaunched = comptaDisparadors(tileList, TileProp.LAUNCH_UP);
            // Si disparo es doble, vol dir que estic just a sobre d'un disparador.
            // disparador no doble: Nomes estic passant per sota d'algun altre disparador.
            if (isLaunched == 2)
            {
                bool isCollision = false;
                // have we stepped into new xif?
                if (x != oldX)
                {
                    if (x < oldX)
                    {
                        if (((x - 1) >> 11) != ((oldX - 1) >> 11))
                            isCollision = true;
                    }
                    else
                    {
                        if ((x >> 11) != (oldX >> 11))
                            isCollision = true;
                    }
                }
                // justLanded is liveRat's limitX, set on the frame a fall ends. Landing on a
                // launcher fires it unless it is the one this duck was last launched from.
                if (justLanded)
                {
                    if (lastFlyLauncherX != x)
                    {
                        isCollision = true;
                    }
                }

                if (isCollision)
                {
                    x = (x + FALL_SPEED) & (~2047);
                    lastFlyLauncherX = x;

                    flyDir = 0; // aixo nomes vol dir si estem disparant
                    setSeq(Anim.Fly);
                    return flyDir;
                }
            }
            else
            {
                // Walking off every up launcher forgets the last one, so the same launcher can
                // fire again on a later visit.
                if (nSeq == (int)Anim.Walk)
                    lastFlyLauncherX = -1;
            }

            return -1;
        }

        public static void checkRatsGlobalProcess()
        {
            // Spawning runs before the end check, and that check needs at least one duck out, so
            // the level cannot end before the first release.
            checkRatsOut();
            checkRatsIn();
            separaRates();
        }

        bool stuckInsideObject(bool dontProcessTubes)
        {
            // Only the first non-ghost object found decides. With dontProcessTubes set, a tube
            // there means not stuck.
            List<GameObject> retList = gt.getObjectListAt(x - (width / 2), y - height, x + (width / 2), y);
            for (int i = 0; i < retList.Count(); ++i)
            {
                // Cargols no maten rates
                if (retList[i].isGhost == true)
                    continue;

                if (dontProcessTubes)
                {
                    if(isTube(retList[i]))
                        return false;
                }
                return true;
            }
            return false;
        }

        // Nomes te validesa per a 1 i 2 bit
        // disparador up --> 1 bit, direccions --> 2 bits.
        int comptaDisparadors(List<TileListItem> list, TileProp launcherType, int nBits = 1)
        {
            // Counts tiles whose nBits-wide property equals all ones: mask 1 for one bit, 3 for
            // two. Tiles holding 1 or 2 in a 2-bit field are not counted. Callers test the count
            // against exact values such as 2 or 4 tiles.
            int nLauncherTiles = 0;
            uint val;

            int mask = (1 << nBits) - 1;
            for (int i = 0; i < list.Count(); ++i)
            {
                val = g.map.layerList[list[i].nLayer].getTileProperty(list[i].posX, list[i].posY, (int)launcherType, nBits);
                if (val == mask)
                    nLauncherTiles++;
            }

            return nLauncherTiles;
        }

        /// <summary>
        /// Direction is 0 up, 1 right, 2 down, 3 left. For vertical directions the two counts swap,
        /// so isTransport always counts the passage running along the move. Entry needs exactly two
        /// such tiles, and either the crossing passage is not also at two tiles, or one of the two
        /// directionArray corner properties for this direction is. Entry snaps the duck to the tile
        /// grid, sets transportDir and the Transport sequence, and returns 1.
        /// </summary>
        private int transportadorHelper(List<TileListItem> tileList, int direction)
        {
            int isTransport = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            int isVertTransport = comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);
            if (direction == 0 || direction == 2)
            {
                int aux = isTransport;
                isTransport = isVertTransport;
                isVertTransport = aux;
            }

            if (isTransport == 2)
            {
                int isTransport2 = 0;

                if (isVertTransport != 2)
                    isTransport2 = 1;
                else
                {
                    // Check for special transports
                    int dir = comptaDisparadors(tileList, directionArray[direction * 2 + 0]);
                    if (dir == 2)
                        isTransport2 = 1;
                    else
                    {
                        dir = comptaDisparadors(tileList, directionArray[direction * 2 + 1]);
                        if (dir == 2)
                            isTransport2 = 1;
                    }
                }

                if (isTransport2 != 0)
                {
                    transportDir = direction;

                    x = (x + FALL_SPEED) & (~2047);
                    y = (y + FALL_SPEED) & (~2047);

                    setSeq(Anim.Transport);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// acabatDeDisparar is checkDisparadorRates' result or -1. Horizontal entry is probed when
        /// no launch happened or the launch was sideways. Downward entry only when it is -1 and no
        /// vertical transport ended in the last 200 ms. Upward entry is always probed. Each
        /// successful helper snaps the position and overwrites transportDir, so a later entry wins
        /// and is tested from the snapped spot.
        /// </summary>
        bool checkTransportadorRates(int acabatDeDisparar)
        {
            List<TileListItem> tileList;
            int entered = 0;

            if (acabatDeDisparar == -1 || (acabatDeDisparar & 1) == 1)
                if (getSeq() == Anim.Walk || (getSeq() == Anim.Fly && (flyDir & 1) == 1))
                {
                    if (dir > 0)
                    {
                        // A 2-pixel strip just beyond the right edge. The left probe is a 1-pixel
                        // strip one unit outside the left edge, so the two sides are not
                        // symmetrical.
                        tileList = g.map.getTileList(x + width / 2, y - height - 0, RAT_SPEED * 2, height, false);
                        entered |= transportadorHelper(tileList, 1);
                    }
                    else if (dir < 0)
                    {
                        tileList = g.map.getTileList(x - width / 2 - RAT_SPEED - 1, y - height - 0, RAT_SPEED, height, false);
                        entered |= transportadorHelper(tileList, 3);
                    }
                }

            // -1 & 1 is 1, so this condition holds exactly when acabatDeDisparar is -1.
            if (acabatDeDisparar == -1 && (acabatDeDisparar & 1) != 0)
                // Beauty fix.
                if (lastVerticalEndTransporterUsed < g.currentLevelMilis - 200)
                {
                    // 32-unit (1/8 pixel) wide strip centered under the duck, one pixel deep below
                    // the feet. The upward probe below mirrors it just above the head.
                    tileList = g.map.getTileList(x - RAT_SPEED / 16, y - 0, RAT_SPEED / 16 * 2, RAT_SPEED, false);
                    entered |= transportadorHelper(tileList, 2);
                }

            tileList = g.map.getTileList(x - RAT_SPEED / 16, y - height - RAT_SPEED, RAT_SPEED / 16 * 2, RAT_SPEED, false);
            entered |= transportadorHelper(tileList, 0);

            return entered != 0;
        }

        /// <summary>
        /// Moves the duck one tile per frame along transportDir. It reverses when blocked by a
        /// non-tube object or by a solid tile without passage bits, turns at junctions according to
        /// the corner pieces, and drops into Fall once no passage tile remains under the duck.
        /// </summary>
        void processaTransportRata()
        {
            List<TileListItem> tileList;
            List<GameObject> retList = new List<GameObject>();

            // Moure't
            switch (transportDir)
            {
                case 0:
                    y -= TRANSPORT_RAT_SPEED;
                    break;
                case 1:
                    x += TRANSPORT_RAT_SPEED;
                    dir = 1;
                    break;
                case 2:
                    y += TRANSPORT_RAT_SPEED;
                    break;
                case 3:
                    x -= TRANSPORT_RAT_SPEED;
                    dir = -1;
                    break;
            }

            // Tambe mirem si estem a prop d'una altre rata, i estem passant pel mateix tun breu.
            retList = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            // Only tubes may share space with a transported duck. The loop stops on the first
            // other object.
            if (retList.Count() > 0)
            {
                int i;
                for (i = 0; i < retList.Count(); ++i)
                {
                    ObjectType objType = retList[i].objType;
                    if (objType == ObjectType.UL_TUBE)
                        continue;
                    else if (objType == ObjectType.UR_TUBE)
                        continue;
                    else if (objType == ObjectType.DL_TUBE)
                        continue;
                    else if (objType == ObjectType.DR_TUBE)
                        continue;
                    else if (objType == ObjectType.VERTICAL_TUBE)
                        continue;
                    else if (objType == ObjectType.HORIZONTAL_TUBE)
                        continue;
                    else
                        break;
                }
                // A non-tube object was found: the move is undone to oldX/oldY and the direction
                // reversed, and dir follows for horizontal travel.
                if (i != retList.Count())
                {
                    // Hi ha tubs en successio ja mirats + no trans -->  no et movis
                    x = oldX;
                    y = oldY;
                    // Fem servir la mateixa logica que podadors normals,
                    // que els tubs els constrenyen a no fer dreceres rares.
                    transportDir = (transportDir + 2) & 3;

                    if (transportDir == 3)
                        dir = -1;
                    else if (transportDir == 1)
                        dir = 1;
                }
            }

            tileList = g.map.getTileList(x - width / 2, y - height, width, height, false);
            for (int i = 0; i < tileList.Count(); ++i)
            {
                TileListItem item = tileList[i];

                // Only solid tiles lacking both the horizontal passage bit and the bit after it
                // act as walls. Any such tile reverses the duck and ends the update.
                uint prop = g.map.layerList[item.nLayer].getTileProperty(item.posX, item.posY, (int)TileProp.SOLID, 1);
                if (prop == 0)
                    continue;

                prop = g.map.layerList[item.nLayer].getTileProperty(item.posX, item.posY, (int)TileProp.HORIZONTAL_RAT_PASSAGE, 1);
                if (prop != 0)
                    continue;
                prop = g.map.layerList[item.nLayer].getTileProperty(item.posX, item.posY, (int)TileProp.HORIZONTAL_RAT_PASSAGE + 1, 1);
                if (prop != 0)
                    continue;

                transportDir = (transportDir + 2) & 3;
                if ((transportDir & 1) != 0)
                {
                    if (transportDir == 3)
                        dir = -1;
                    else
                        dir = 1;
                }
                return;
            }

            // Miro si hi ha un trencacarrers
            int isTransport = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            int isVertTransport = comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);

            // Si es una creuilla mirem que n'hi puga haver un altre a sobre
            if (((x >> 11) & 1) != 0 && ((y >> 11) & 1) == 0)
                if (isTransport == 4 && isVertTransport == 4)
                {
                    int aux = -1;
                    for (int i = 0; i < tileList.Count(); ++i)
                    {
                        if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_UP_LEFT) > 0)
                            aux = 0;
                        else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_UP_RIGHT) > 0)
                            aux = 1;
                        else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_DOWN_LEFT) > 0)
                            aux = 2;
                        else if (comptaDisparadors(tileList, TileProp.RAT_PASSAGE_DOWN_RIGHT) > 0)
                            aux = 3;
                    }

                    if (aux != -1)
                    {
                        switch (aux)
                        {
                            case 0:
                                if (transportDir == 2)
                                    transportDir = 3;
                                else
                                    transportDir = 0;
                                break;

                            case 1:
                                if (transportDir == 2)
                                    transportDir = 1;
                                else
                                    transportDir = 0;
                                break;

                            case 2:
                                if (transportDir == 0)
                                    transportDir = 3;
                                else
                                    transportDir = 2;
                                break;

                            case 3:
                                if (transportDir == 0)
                                    transportDir = 1;
                                else
                                    transportDir = 2;
                                break;

                        }
                        // After a turn the duck is snapped to the grid so the new axis lines up
                        // with the passage.
                        x = (x + FALL_SPEED) & (~2047);
                        y = (y + FALL_SPEED) & (~2047);
                    }
                }

            isTransport = comptaDisparadors(tileList, TileProp.HORIZONTAL_RAT_PASSAGE);
            isTransport += comptaDisparadors(tileList, TileProp.VERTICAL_RAT_PASSAGE);
            // No passage tile left under the duck ends transport. Horizontal exits keep facing,
            // and vertical ones record the time that delays downward re-entry in
            // checkTransportadorRates.
            if (isTransport == 0)
            {
                setSeq(Anim.Fall);
                if (transportDir == 1)
                    dir = 1;
                else if (transportDir == 3)
                    dir = -1;
                else
                    lastVerticalEndTransporterUsed = g.currentLevelMilis;
            }
        }

        void processaGoingUp()
        {
            int rst;
            // This local hides the dir field, and it holds the climb step. The field is reached as
            // this.dir.
            int dir = upArray[goingUpIndex];
            // Each step is in half-pixels: 10 << 7 = 1280 units, 5 pixels, with no collision test
            // during the climb.
            y -= dir << 7;
            goingUpIndex++;
            if (dir == 0)
            {
                // At the top, a 1-pixel step forward that fits drops the duck 2.5 pixels onto the
                // ledge. A blocked step turns it around instead, and either way the climb ends.
                if (this.dir > 0)
                    rst = tryToMove(RAT_SPEED, 0);
                else
                    rst = tryToMove(-RAT_SPEED, 0);
                if (rst != 0)
                {
                    rst = tryToMove(0, RAT_SPEED * 2 + RAT_SPEED / 2);
                    goingUp = false;
                }
                else
                {
                    this.dir = -this.dir;
                    goingUp = false;
                }
            }
        }

        /// <summary>
        /// Per-frame duck update driven by the animation sequence: duckAppear, Kick, Transport,
        /// Fly, Fall, Walk. It returns true only when the Kick sequence at the end hole finishes
        /// and false in every other case. After movement it runs egg steering, launchers,
        /// transports and egg capture, except on frames that returned early.
        /// </summary>
        public bool liveRat()
        {
            int rst = 0;
            bool limitX = false;

            saveOldPosition();

            // Element de la cursa molt temporal
            if (getSeq() == Anim.duckAppear)
            {
                // Frames of the appear animation return early. The frame it ends falls through
                // into Fall handling.
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                    setSeq(Anim.Fall);
                else
                    return false;
            }

            // Kick starts when the duck reaches the end hole, and its completion is the only true
            // result.
            if (getSeq() == Anim.Kick)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                    return true;
                else
                    return false;
            }

            // Si estem en trencacarrers, nomes es mou
            if (getSeq() == Anim.Transport)
            {
                processaTransportRata();
                goingUp = false;
                return false;
            }

            // Els deus disparadors sobreescriuen la sequencia d'animacio
            if (getSeq() == Anim.Fly)
            {
                avancaSeq(MILIS_PER_FRAME);
                switch (flyDir)
                {
                    case 0:
                        rst = tryToMove(0, -RAT_SPEED * 4);
                        if (rst == 0)
                            setSeq(Anim.Fall);
                        break;
                    case 1:
                        rst = tryToMove(RAT_SPEED * 4, 0);
                        if (rst == 0)
                            setSeq(Anim.Fall);
                        break;
                    case 3:
                        rst = tryToMove(-RAT_SPEED * 4, 0);
                        if (rst == 0)
                            setSeq(Anim.Fall);
                        break;
                }
            }
            else if (getSeq() == Anim.Fall)
            {
                // Falls 2.5 pixels per frame. Landing switches to Walk and marks limitX, which
                // lets an up launcher fire on the landing frame.
                avancaSeq(MILIS_PER_FRAME);
                rst = tryToMove(0, RAT_SPEED * 2 + RAT_SPEED / 2);
                if (rst == 0)
                {
                    setSeq(Anim.Walk);
                    limitX = true;
                }
            }
            else if (getSeq() == Anim.Walk && delayNextTurn == false)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (!(getSeq() == Anim.Fly))
                    if (g.ratEndHole.x == x >> 8 && g.ratEndHole.y == y >> 8)
                    {
                        setSeq(Anim.Kick);
                        return false;
                    }

                if (!goingUp)
                {
                    int dist;
                    if (dir > 0)
                        dist = RAT_SPEED;
                    else
                        dist = -RAT_SPEED;

                    // Walks 1 pixel per frame and resets the stuck counter when the full step
                    // fits.
                    rst = tryToMove(dist, 0);
                    if (rst != 0)
                        stuck = 0;
                    // Si no pots avançar mirem el disparador
                    if (rst == 0)
                    {
                        int lookDirY;
                        int lookDirX;

                        lookDirX = x + dist;
                        lookDirY = y - (RAT_SPEED * 4 * 4);
                        // When blocked while overlapping a solid non-tube object, the duck climbs
                        // if a full body height above is free. Otherwise it turns back, up to 60
                        // times in a row, after which it is pushed through by a pixel per frame.
                        if (stuckInsideObject(true))
                        {
                            if (checkSpace(x, y - height, width, height, 0, 0))
                            {
                                goingUp = true;
                                goingUpIndex = 0;
                            }
                            else
                            {
                                stuck++;
                                if (stuck < 60)
                                {
                                    this.dir = -this.dir;
                                }
                                else
                                {
                                    x += dist;
                                }
                            }
                        }
                        else if (checkSpace(lookDirX, lookDirY, width, height, 0, 0))
                        {
                            goingUp = true;
                            goingUpIndex = 0;
                        }
                        else
                        {
                            if (checkTransportadorRates(-1))
                            {
                            }
                            else
                                this.dir = -this.dir;
                        }
                    }
                }
                else
                {
                    processaGoingUp();
                }

                // Mirem si encara poden caminar, o han de caure
                rst = tryToMove(0, 16, true);
                if (rst != 0 && !goingUp)
                {
                    setSeq(Anim.Fall);
                }
            }

            // Cleared every update, so a delay set by separaRates lasts exactly one frame.
            delayNextTurn = false;
            processaEggCapture();

            // The launch result decides which transport entries checkTransportadorRates may test
            // in the same frame.
            int acabatDeDisparar = checkDisparadorRates(limitX);
            checkTransportadorRates(acabatDeDisparar);

            checkEggCapture();

            return false;
        }

        /// <summary>
        /// Only walking ducks are captured. If several eggs overlap, the last one in the list is
        /// kept.
        /// </summary>
        void checkEggCapture()
        {
            if (nSeq != (int)Anim.Walk)
                return;

            List<GameObject> ret = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            for (int i = 0; i < ret.Count(); ++i)
            {
                if (ret[i].objType == ObjectType.EGG)
                    capturedByObject = ret[i];
            }
        }

        void processaEggCapture()
        {
            if (capturedByObject == null)
                return;

            // A capturing egg that is no longer in g.gameObjectList releases the duck.
            if (!g.gameObjectList.Contains(capturedByObject))
            {
                capturedByObject = null;
                return;
            }

            // Turns toward the egg when more than 32 pixels away and heading off: a duck at 100
            // pixels facing right with the egg at 50 pixels gets dist -50 pixels and turns left.
            int dist = capturedByObject.x - x;
            if (dist < -RAT_SPEED * 32 && dir > 0)
                dir = -dir;
            if (dist > RAT_SPEED * 32 && dir < 0)
                dir = -dir;
        }

        public void setupGenericObject16x16(int x, int y, int _staticSprite, ObjectType _objType)
        {
            // The parameters hide the fields. Adding half of 16 and all of 16 turns the top-left
            // pixel corner into the bottom-center anchor before scaling by 256.
            x += 8;
            y += 16;
            init(x * 256, y * 256, 16 * 256, 16 * 256, 1);
            setAnimation(gt.getObjectsMSP());
            setStaticSprite(_staticSprite);
            objType = _objType;
            // Grabbable by default. Callers clear it for stones that only kick and for coins.
            canBeGrabbed = true;
        }

        void attachMSP(Animation2D anim)
        {
            animation = anim;
        }

        void setupGenericInvisibleObject(int x, int y, ObjectType type, int w = 32, int h = 8)
        {
            // Default 32x8 box, anchored like the 16x16 objects. With no animation and no static
            // sprite, it has no image.
            x += w / 2;
            y += h;
            init(x * 256, y * 256, w*256, h*256, 1);
            attachMSP(null);
            setStaticSprite(-1);
            objType = type;
        }

        bool isTube(GameObject obj)
        {
            if (obj == null)
                return false;

            switch (obj.objType)
            {
                case ObjectType.UL_TUBE:
                case ObjectType.UR_TUBE:
                case ObjectType.DL_TUBE:
                case ObjectType.DR_TUBE:
                case ObjectType.VERTICAL_TUBE:
                case ObjectType.HORIZONTAL_TUBE:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored while invulnerable or with no lives left, and then it returns false. Otherwise
        /// it takes one life: life 3 becomes 2 with 120 updates of protection, while life 1 becomes
        /// 0 and sets g.gameOver and g.endingLevel with no protection.
        /// </summary>
        bool loseLife()
        {
            if (tempsInvulnerable > 0)
                return false;

            if (!(life > 0))
                return false;

            life--;
            if (life > 0)
                tempsInvulnerable = 120;
            else
            {
                g.gameOver = true;
                g.endingLevel = true;
            }
            Sound.playSfx(g.sfx.getHit, 1);

            return true;
        }

        /// <summary>
        /// Checks the tiles in a strip 1/16 pixel below the feet. Non-solid tiles are ignored, and
        /// the first solid tile without DAMAGE_ON_WALK breaks the loop and spares the player. A
        /// life is lost only when at least one solid tile was found and every solid tile damages,
        /// so standing half on spikes and half on ground is safe.
        /// </summary>
        void comprovaMortPerPunxes()
        {
            int tubEncesos = 0;
            uint val;

            List<TileListItem> tileList = g.map.getTileList(x - width / 2, y, width, 16, false);
            if (!(tileList.Count() > 0))
                return;

            int i;
            for (i = 0; i < tileList.Count(); ++i)
            {
                TileLayer tl = g.map.layerList[tileList[i].nLayer];

                val = tl.getTileProperty(tileList[i].posX, tileList[i].posY, (int)TileProp.SOLID);
                if (val == 0)
                    continue;

                val = tl.getTileProperty(tileList[i].posX, tileList[i].posY, (int)TileProp.DAMAGE_ON_WALK);
                if (val == 0)
                {
                    break; // no es una punxa
                }
                tubEncesos = 1;
            }

            if (i == tileList.Count() && tubEncesos != 0)
                loseLife();
        }

        /// <summary>
        /// Airborne player update. During the jump sequence it rises by jumpArray and turns to Fall
        /// at the table's end or when blocked. Otherwise it falls by fallArray until landing.
        /// Horizontal input moves 3 pixels per frame either way.
        /// </summary>
        void controllerJumping()
        {
            onPlatform = false;
            int rst;

            if (getSeq() == Anim.jump)
            {
                rst = tryToMove(0, -(jumpArray[jumpIndex] << 8));
                jumpIndex++;
                if (jumpArray[jumpIndex] == -1 || rst == 0)
                {
                    // Fall restarts from fallArray[0], so falling speed builds up from 1 pixel
                    // again after the peak.
                    this.jumpIndex = 0;
                    setSeq(Anim.Fall);
                }
            }
            else
            {
                rst = tryToMove(0, fallArray[jumpIndex]<<8);
                if (rst == 0)
                {
                    // Toquem una superficie
                    jumpIndex = -1;
                    setRestSeq();

                    // Comprovar si hem caigut massa, en cas de canvi important de la Y, treure'ns una vida
                    rst = y - lastStableY;
                    if ((rst)>240*256)
                    {
                        loseLife();
                    }
                    // stepFall reads lastStableY for its volume, so it must run before lastStableY
                    // is reset on the next line.
                    stepFall();

                    lastStableY = y;
                    comprovaMortPerPunxes();

                    // A jump held on the landing frame starts a new jump at once. Releasing and
                    // marking the key consumed keeps it from firing again on the next frame.
                    if (g.keyb.jump)
                    {
                        g.keyb.releaseJump();
                        setSeq(Anim.jump);
                        // Intentar netejar la tecla ja que estem en el mateix frame
                        g.keyb.consumedJump = true;
                        jumpIndex = 0;
                        return;
                    }
                }
                else
                {
                    // Stops at the last real entry, so the fall speed holds at 8 pixels per frame.
                    if (!(fallArray[jumpIndex + 1] == -1))
                        jumpIndex++;
                }
            }

            if (g.keyb.right)
            {
                rst = tryToMove(getCharSpeedAbs(), 0);
                dir = 1;
            }
            else if (g.keyb.left)
            {
                rst = tryToMove(-getCharSpeedAbs(), 0);
                dir = -1;
            }
        }

        void kick(int len, int _kickDir)
        {
            // len is in 16-pixel units: 3 becomes 12288, and liveObject moves the stone 8 pixels
            // per frame until it is used up.
            kickLen = len << 12;
            kickDir = _kickDir;
        }

        /// <summary>
        /// Handles the action key. First it kicks every uncarriable stone within 6 pixels in front,
        /// in the 4 pixels above the feet, which does not end the handling. Then, among objects
        /// 1/16 pixel under the feet, the first teleport, bomb, switch or shop found is used and
        /// true is returned. false means nothing under the player was used.
        /// </summary>
        bool objectActivation()
        {
            int nObject;
            List<GameObject> list;

            if (dir == -1)
                list = gt.getObjectListAt(
                    x - (width / 2) - (RAT_SPEED * 6), y - (FALL_SPEED),
                    x - (width / 2), y);
            else
                list = gt.getObjectListAt(
                    x + (width / 2), y - (FALL_SPEED),
                    x + (width / 2) + (RAT_SPEED * 6), y);

            nObject = list.Count();
            if (nObject != 0)
            {
                // Make Kaw kick
                List<GameObject> kick_cList;

                kick_cList = list;
                for (int j = 0; j < nObject; ++j)
                {
                    GameObject currObj = kick_cList[j];
                    if (currObj.objType == ObjectType.PEDRA_NO_AGAFABLE)
                    {
                        g.krusty.setSeq(Anim.Kick);
                        currObj.kick(3, dir);
                        Sound.playSfx(g.sfx.soundDoor2);
                    }
                }
            }

            list = gt.getObjectListAt(x - width / 2, y, x + width / 2, y + 16);
            nObject = list.Count();
            if (nObject != 0)
            {
                int i;
                
                //activate stuff
                for (i = 0; i < nObject; ++i)
                {
                    GameObject gobj = list[i];
                    if (gobj.objType == ObjectType.TELEPORT)
                    {
                        teleportMode = true;
                        teleportTargetX = gobj.punt[0].x*RAT_SPEED;
                        teleportTargetY = gobj.punt[0].y*RAT_SPEED;
                        // Splits the distance into 60 equal steps: from 25600 to 51200 gives 426
                        // units per update, and processTeleportMode snaps the remainder on
                        // arrival.
                        teleportSpeedX = (teleportTargetX - x) / 60;
                        teleportSpeedY = (teleportTargetY - y) / 60;
                        Sound.playSfx(g.sfx.transport);
                        return true;
                    }
                    if (gobj.objType == ObjectType.BOMB)
                    {
                        // A bomb in countdown (sequence 1 or 2) goes back to Fall and can be
                        // carried again. Any other bomb gets a random Walk or jump sequence and
                        // cannot be carried.
                        if (gobj.nSeq == 1 || gobj.nSeq == 2)
                        {
                            gobj.setSeq(Anim.Fall);
                            gobj.canBeGrabbed = true;
                        }
                        else
                        {
                            // New behavior
                            int d = cpp.rand();
                            if ((d & 1) != 0)
                                gobj.setSeq(Anim.Walk);
                            else
                                gobj.setSeq(Anim.jump);
                            gobj.canBeGrabbed = false;
                        }
                        
                        return true;
                    }
                    if (gobj.objType == ObjectType.SWITCH)
                    {
                        // A used switch still returns true, so the action key is consumed without
                        // effect.
                        if (gobj.switchStatus != 0)
                            return true;
                        gobj.switchStatus = 1;
                        Sound.playSfx(g.sfx.switchOffDoor);
                        for (int j = 0; j < nObject; ++j)
                        {
                            var tmpObjType = gobj.switchObjectType;

                            if (tmpObjType == ObjectType.DOOR_BLUE || tmpObjType == ObjectType.DOOR_RED || tmpObjType == ObjectType.DOOR_GREEN)
                            {    
                                // Removes every object of the switch's door type at once.
                                gt.removeFromGameObjectsOfType(tmpObjType);
                                return true;
                            }
                        }
                        return true;
                    }
                    
                    if (gobj.objType == ObjectType.SHOP)
                    {
                        // The shop opens only when it has stock and the player carries nothing.
                        if(g.shopObjectList.Count() > 0)
                            if(g.krusty.maleta == null)
                                g.shopMode = true;
                        return true;
                    }
                }
            }

            return false;
        }

        void stepSound(bool leftFoot)
        {
            // A random volume between 0.4 and 0.6. The level flags choose the metal, egypt or ice
            // sounds, with one variant per foot.
            float volume = cpp.fRandBetween(0.4f, 0.6f);
            if(g.isSpaceship)
            {
                if (leftFoot)
                    Sound.playSfx(g.sfx.soundStepMetal2, volume);
                else
                    Sound.playSfx(g.sfx.soundStepMetal1, volume);
            }
            else if (g.isEgypt)
            {
                if (leftFoot)
                    Sound.playSfx(g.sfx.soundStepEgypt2, volume);
                else
                    Sound.playSfx(g.sfx.soundStepEgypt1, volume);
            }
            else
            {
                if (leftFoot)
                    Sound.playSfx(g.sfx.soundStepIce2, volume);
                else
                    Sound.playSfx(g.sfx.soundStepIce1, volume);
            }
        }

        /// <summary>
        /// For the player the level grows with the drop: 32 + drop/512, capped at 255. A 40-pixel
        /// drop (10240 units) gives 32 + 20 = 52. For other objects it is 64 within squared
        /// distance 4000 of the player and falls by 1 per 800 beyond. The level is then doubled,
        /// capped at 256 and played at level/256, so the 40-pixel drop plays at 104/256, about
        /// 0.41.
        /// </summary>
        void stepFall()
        {
            int volume;
            int lev = 0;

            if (this == g.krusty)
            {
                volume = g.krusty.y - lastStableY;
                if (volume < 0)
                    volume = 0;

                volume = 32 + (volume >> 9);
                if (volume > 255)
                    volume = 255;
                lev = volume;
            }
            else
            {
                int distSQRsw = gt.getDistanceToObjectSQR(g.krusty, x, y);
                if (distSQRsw < 1000 * 4)
                    lev = 32 * 2;
                else
                {
                    distSQRsw -= 1000 * 4;
                    distSQRsw /= 800;
                    distSQRsw = 32 * 2 - distSQRsw;
                    if (distSQRsw < 0)
                        distSQRsw = 0;
                    lev = distSQRsw;
                }
            }

            // make it sound a little bit more "heavy" (not right at all)
            lev *= 2;
            if (lev > RAT_SPEED)
                lev = RAT_SPEED;
            

            if (g.isSpaceship)
            {
                Sound.playSfx(g.sfx.soundFallMetal, lev / (float)RAT_SPEED);
            }
            else if (g.isEgypt)
            {
                Sound.playSfx(g.sfx.soundFallEgypt, lev / (float)RAT_SPEED);
            }
            else 
            {
                Sound.playSfx(g.sfx.soundFallIce, lev / (float)RAT_SPEED);
            }
        }

        private Rectangle getObjectBoundingBox()
        {
            return new Rectangle();
        }

        /// <summary>
        /// While invulnerable, this only counts protection down, so no hit can land that update.
        /// Otherwise every overlapping deadly object tries to take a life. Only the first can
        /// succeed, because loseLife sets the protection. An ENEMY2 that caused the hit explodes at
        /// its tile.
        /// </summary>
        private void checkEnemies()
        {
            if (tempsInvulnerable > 0)
            {
                tempsInvulnerable--;
                return;
            }

            List<GameObject> retList = gt.getObjectListAt(x - width / 2, y - height, x + width / 2, y);
            if (retList.Count() == 0)
                return;

            for (int i = 0; i < retList.Count(); ++i)
            {
                if (!retList[i].deadly)
                    continue;

                GameObject myEnemy = retList[i];

                if (loseLife())
                {
                    if (myEnemy.objType == ObjectType.ENEMY2)
                    {
                        // Dividing by 256 and then by 8 gives the 8-pixel tile index, the same as
                        // >> 11 for positive positions.
                        Explosion.addTileFromBombExplosion(myEnemy.x / RAT_SPEED / 8, myEnemy.y / RAT_SPEED / 8);
                        Sound.playSfx(g.sfx.soundExplosion1);
                    }
                }
                else
                    continue;
            }
        }

        /// <summary>
        /// Player update. It saves the old position, then handles teleport transit, coins and enemy
        /// hits, tracks lastStableY, and passes airborne frames to controllerJumping. On the ground
        /// it handles the end and kick sequences, walking with an automatic step-up, jumping, the
        /// action key, grabbing and dropping, and starting a fall. Several branches return early,
        /// skipping everything after them.
        /// </summary>
        public void controller()
        {
            int rst;
            bool rstb;
            bool justJumped = false;

            saveOldPosition();

            // teleport
            if (teleportMode)
            {
                processTeleportMode();
                return;
            }
            
            grabMoney();
            checkEnemies();

            rst = tryToMove(0, 0, true);
            // On the ground, lastStableY follows y and spikes are checked. In the air it only
            // follows the player upward, keeping the highest point for fall damage.
            if (getSeq() == Anim.Stay || getSeq() == Anim.Walk || getSeq() == Anim.borde)
            {
                lastStableY = y;
                comprovaMortPerPunxes();
            }
            else
            {
                if (lastStableY > y)
                    lastStableY = y;
            }

            if (jumpIndex != -1)
            {   // volador!
                controllerJumping();
                return;
            }

            if (getSeq() == Anim.endLevel)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                {
                    // Raises g.currentRats and g.currentLevel when the end sequence finishes
                    // playing.
                    g.currentRats++;
                    g.currentLevel++;
                }
            }
            else if (getSeq() == Anim.Kick)
            {
                avancaSeq(MILIS_PER_FRAME);
                if (endSeq())
                    setRestSeq();
            }
            else
            {   // Caminant
                if (g.keyb.right)
                {
                    // The first frame of a key press out of rest only switches to Walk. Later
                    // frames advance the animation, and flag bits 0x100 and 0x200 mark right and
                    // left footsteps.
                    if (isResting())
                    {
                        setSeq(Anim.Walk);
                        dir = 1;
                    }
                    else
                    {
                        if (!(getSeq() == Anim.Walk))
                            setSeq(Anim.Walk);
                        avancaSeq(MILIS_PER_FRAME);
                        dir = 1;
                        if ((getAnimationFlags() & RAT_SPEED) != 0)
                            stepSound(false);
                        if ((getAnimationFlags() & 512) != 0)
                            stepSound(true);
                    }

                    rst = tryToMove(getCharSpeedAbs(), 0);
                    // Podem ajudar objectes?
                    if (rst == 0)
                    {
                        // When blocked, the probe tries the box one step ahead with its bottom
                        // moved up to the 16-pixel row boundary above y - 1: y at 320 pixels tests
                        // 304, and y at 324.2 pixels tests 320. If that fits, the player rises 4
                        // pixels and retries the step. justJumped stops the fall check below from
                        // undoing the lift this frame.
                        int sx = x + getCharSpeedAbs();
                        int sy = (((y - 1) >> 12) << 12);

                        if (checkSpace(sx, sy, width, height, 0, 0))
                        {
                            justJumped = true;
                            y -= FALL_SPEED;
                            tryToMove(getCharSpeedAbs(), 0);
                        }
                        else
                            setSeq(Anim.Stay);
                    }
                }
                else if (g.keyb.left)
                {
                    if (isResting())
                    {
                        setSeq(Anim.Walk);
                        dir = -1;
                    }
                    else
                    {
                        if (!(getSeq() == Anim.Walk))
                            setSeq(Anim.Walk);
                        avancaSeq(MILIS_PER_FRAME);
                        dir = -1;
                        if ((getAnimationFlags() & RAT_SPEED) != 0)
                            stepSound(false);
                        if ((getAnimationFlags() & 512) != 0)
                            stepSound(true);
                    }

                    rst = tryToMove(-getCharSpeedAbs(), 0);
                    // Podem ajudar objectes?
                    if (rst == 0)
                    {
                        int sx = x - getCharSpeedAbs();
                        int sy = (((y - 1) >> 12) << 12);

                        if (checkSpace(sx, sy, width, height, 0, 0))
                        {
                            justJumped = true;
                            y -= FALL_SPEED;
                            tryToMove(-getCharSpeedAbs(), 0);
                        }
                        else
                            setSeq(Anim.Stay);
                    }
                }

                else // no moviment
                {
                    setRestSeq();
                }

                if (g.keyb.jump)
                {
                    // A jump starts only with at least 1 pixel of headroom.
                    rstb = checkSpace(x, y - (RAT_SPEED), width, height, 0, 0);
                    if (rstb)
                    {
                        g.keyb.releaseJump();
                        setSeq(Anim.jump);
                        // Intentar netejar la tecla ja que estem en el mateix frame
                        g.keyb.consumedJump = true;
                        jumpIndex = 0;
                        onPlatform = false;
                        return;
                    }
                }

                // Objectes
                if (g.keyb.action)
                {
                    if (objectActivation())
                    {
                        return;
                    }
                }

                if (g.keyb.down)
                {
                    // Down is released immediately, so holding it grabs or drops only once.
                    g.keyb.releaseDown();

                    if (maleta == null)
                    {
                        // agafar objectes
                        var retList = gt.getObjectListAt(x, y + 16, x + 1, y + 16+1);

                        for (int i = 0; i < retList.Count(); ++i)
                        {
                            if (retList[i].canBeGrabbed && !retList[i].isGhost)
                            {
                                retList[i].grabDropObjectProcessing(false);
                                maleta = retList[i];
                                g.gameObjectList.Remove(maleta);
                                Sound.playSfx(g.sfx.soundGrabDrop);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // deixar objectes
                        if (((y & (4096 - 1)) == 0) && podemDeixarObjecte())
                        {
                            rstb = checkSpace(x, y, width, height, 0, 0);
                            int tmp1 = y;
                            // Centers the item in the player's 16-pixel column: x = 45000 is
                            // column 10, and ((10 << 1) + 1) << 11 = 43008 is 168 pixels, the
                            // middle of 160 to 176. Its bottom takes the player's old feet
                            // position.
                            int tmp2 = x >> 12;
                            tmp2 = (tmp2 << 1) + 1;
                            tmp2 <<= 11;

                            y -= maleta.height;
                            rstb = checkSpace(x, y, width, height, 0, 0);
                            if (!rstb)
                            {
                                y += maleta.height;
                            }
                            else
                            {
                                maleta.x = tmp2;
                                maleta.y = tmp1;

                                maleta.grabDropObjectProcessing(true);
                                g.gameObjectList.Add(maleta);
                                maleta = null;
                                Sound.playSfx(g.sfx.soundGrabDrop);
                            }
                        }
                    }
                }

                // When 1/16 pixel below is free and no step-up happened, a second probe 16 pixels
                // plus one unit down decides. Free there means a real fall starts. Otherwise the
                // player is moved down up to 4 pixels, so small descents are walked rather than
                // fallen.
                rst = tryToMove(0, 16, true);
                // En el cas de que no estiguem fent scroll, quan recuperem posició
                // apuntarem a borde abans de caure.
                if (rst != 0 && !justJumped)
                {
                    rst = tryToMove(0, 16 * 256 + 1, true);
                    if (rst != 0)
                    {
                        jumpIndex = 0;
                        setSeq(Anim.Fall);
                    }
                    else
                        tryToMove(0, FALL_SPEED);
                }
            }
        }

        int grabMoney()
        {
            // Checks a band across the body, from 3/4 of the height above the feet to 1/4 above
            // them. Every coin there is removed and counted. The return value is 1 when any object
            // overlaps the band, coin or not, and 0 otherwise.
            List<GameObject> cList = gt.getObjectListAt(x - (width / 2), y - (height / 2) - (height / 4), x + (width / 2), y - (height / 4));
            if (cList.Count() == 0)
                return 0;

            for (int i = 0; i < cList.Count(); ++i)
            {
                if (cList[i].objType != ObjectType.CARGOL)
                    continue;

                g.gameObjectList.Remove(cList[i]);
                g.money++;
                g.showMoneyTimeRemaining = 1;

                Sound.playSfx(g.sfx.coin);
            }

            return 1;
        }

        /// <summary>
        /// Writes or clears the 2x2 block of 8-pixel tiles matching a tube or launcher, in the
        /// first layer at the point just above and left of the anchor whose speedX and speedY are
        /// both 65536. A drop needs an empty tile (bmpID 255) there, and a pickup needs the
        /// matching property bits set. Bombs only return to Stay, and other types change nothing.
        /// </summary>
        public void grabDropObjectProcessing(bool drop)
        {
            List<TileListItem> tileList;
            int nCount;
            TileData tile;
            uint val;
            TileLayer tl;

            switch (objType)
            {
                case ObjectType.UL_TUBE:
                case ObjectType.UR_TUBE:
                case ObjectType.DL_TUBE:
                case ObjectType.DR_TUBE:
                case ObjectType.VERTICAL_TUBE:
                case ObjectType.HORIZONTAL_TUBE:
                    tileList = g.map.getTileList(x - 1, y - 1, 1, 1, true);

                    for (nCount = 0; nCount < tileList.Count; ++nCount)
                    {
                        tl = g.map.layerList[tileList[nCount].nLayer];
                        if (tl.speedX != 65536)
                            continue;
                        if (tl.speedY != 65536)
                            continue;

                        if (drop)
                        {
                            tile = tl.getTileAt(tileList[nCount].posX, tileList[nCount].posY);
                            if (tile.bmpID != 255)
                                continue;
                        }
                        else
                        {
                            if (objType == ObjectType.VERTICAL_TUBE || objType == ObjectType.HORIZONTAL_TUBE)
                            {
                                val = tl.getTileProperty(tileList[nCount].posX, tileList[nCount].posY, (int)TileProp.HORIZONTAL_RAT_PASSAGE, 2);
                                if (val == 0)
                                    continue;
                            }
                            else
                            {
                                val = tl.getTileProperty(tileList[nCount].posX, tileList[nCount].posY, (int)TileProp.LAUNCH_UP, 4);
                                if (val == 0)
                                    continue;
                            }
                        }

                        if (drop)
                        {
                            tile.bmpID = (byte)g.infoTuberiaBmp;
                            tile.index = (ushort)g.infoTuberiaIndex;
                            tile.flags = 0;
                            // Picks the tile row group for the tube kind from the enum value, two
                            // tileset rows (512) per kind, with separate bases on either side of
                            // the value 20.
                            if ((int)objType >= 20) // pot ser trencacarrers
                            {
                                tile.index += (ushort)(512 * ((int)objType - 20 - 2));
                            }
                            else
                                tile.index += (ushort)(512 * ((int)objType - 5));
                        }
                        else
                        {
                            tile.bmpID = 255;
                            tile.index = 0;
                            tile.flags = 0;
                        }

                        // The index holds the row in its high byte, so the four writes use base,
                        // base + 1, base + 256 and base + 257: base 0x0104 fills 0x0104, 0x0105,
                        // 0x0204 and 0x0205. When picking up, all four are cleared to the same
                        // empty tile.
                        tl.setTile(tileList[nCount].posX, tileList[nCount].posY - 1, tile);
                        if(drop)
                            tile.index++;
                        tl.setTile(tileList[nCount].posX + 1, tileList[nCount].posY - 1, tile);
                        if (drop)
                            tile.index += 255;
                        tl.setTile(tileList[nCount].posX, tileList[nCount].posY, tile);
                        if (drop)
                            tile.index++;
                        tl.setTile(tileList[nCount].posX + 1, tileList[nCount].posY, tile);
                        break;
                    }

                    break;

                case ObjectType.THROW_UP:
                case ObjectType.THROW_RIGHT:
                case ObjectType.THROW_DOWN:
                case ObjectType.THROW_LEFT:
                    tileList = g.map.getTileList(x - 1, y - 1, 1, 1, true);

                    for (nCount = 0; nCount < tileList.Count; ++nCount)
                    {
                        tl = g.map.layerList[tileList[nCount].nLayer];
                        if (tl.speedX != 65536)
                            continue;
                        if (tl.speedY != 65536)
                            continue;

                        if (drop)
                        {
                            tile = tl.getTileAt(tileList[nCount].posX, tileList[nCount].posY);
                            if (tile.bmpID != 255)
                                continue;
                        }
                        else
                        {
                            // Each launcher kind checks its own property bit, offset from
                            // LAUNCH_UP by its distance from THROW_UP in the enum.
                            val = tl.getTileProperty(tileList[nCount].posX, tileList[nCount].posY, 
                                ((int)TileProp.LAUNCH_UP) + (((int)objType)-(int)ObjectType.THROW_UP), 4);
                            if (val == 0)
                                continue;
                        }

                        if (drop)
                        {
                            tile.bmpID = (byte)g.infoLauncherBmp;
                            tile.index = (ushort)g.infoLauncherIndex;
                            tile.flags = 0;
                            tile.index += (ushort)(512 * ((int)objType - (int)ObjectType.THROW_UP));
                        }
                        else
                        {
                            tile.bmpID = 255;
                            tile.index = 0;
                            tile.flags = 0;
                        }

                        tl.setTile(tileList[nCount].posX, tileList[nCount].posY - 1, tile);
                        if (drop)
                            tile.index++;
                        tl.setTile(tileList[nCount].posX + 1, tileList[nCount].posY - 1, tile);
                        if (drop)
                            tile.index += 255;
                        tl.setTile(tileList[nCount].posX, tileList[nCount].posY, tile);
                        if (drop)
                            tile.index++;
                        tl.setTile(tileList[nCount].posX + 1, tileList[nCount].posY, tile);
                        break;
                    }

                    break;
                case ObjectType.BOMB:
                    setSeq(Anim.Stay);
                    break;
            }
        }

        bool podemDeixarObjecte()
        {
            // Dropping is refused while riding a lift and while standing on a teleport pad, tested
            // 1/16 pixel below the feet.
            if (onPlatform)
                return false;

            List<GameObject> list = gt.getObjectListAt(x - width / 2, y, x + width / 2, y + 16);
            for(int i = 0; i < list.Count(); ++i)
            {
                if (list[i].objType == ObjectType.TELEPORT)
                    return false;
            }

            return true;
        }

        int processTeleportMode()
        {
            // Steps toward the target and snaps onto it once the remaining Manhattan distance is
            // below one step's length. With 426 units per step over 25600, update 60 leaves 40
            // units, so the player lands there and teleport mode ends.
            x += teleportSpeedX;
            y += teleportSpeedY;

            int distSum = Math.Abs(x - teleportTargetX) + Math.Abs(y - teleportTargetY);
            if (distSum < Math.Abs(teleportSpeedX) + Math.Abs(teleportSpeedY))
            {
                x = teleportTargetX;
                y = teleportTargetY;

                this.teleportMode = false;
            }

            return 1;
        }
    };
}
