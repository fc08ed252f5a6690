/*
 * The interface between the rescue simulator and a team's AI.
 *
 * A team's AI is a shared library (gcc -shared -fPIC -o MyAI.so MyAI.c) that exports the three
 * functions below. Load it with "Load" on the robot's panel. While a game runs, the simulator
 * calls CsBot_Step for the robot on every tick of its timer (about 20 times a second).
 * Each loaded robot gets its own copy of the library, so static variables are the robot's own.
 *
 * Coordinates: centimetres from the map's bottom-left corner, x to the right of the map, y up
 * the map. Headings: degrees, 0 to 359, counter-clockwise seen from above.
 */
#ifndef CSBOT_AI_H
#define CSBOT_AI_H

#ifdef _WIN32
#define CSBOT_EXPORT __declspec(dllexport)
#else
#define CSBOT_EXPORT __attribute__((visibility("default")))
#endif

/* One slot for each sensor kind a design can hold. */
#define CSBOT_MAX_SENSORS 28

/* Indexes into sensors[] for the standard robot (User/Rescue/Robot/CsBot.rdi). */
#define US_FRONT      0   /* distance sensors, cm to the nearest obstacle or field edge */
#define US_LEFT       1   /* beam 45 degrees left of the heading */
#define US_RIGHT      2   /* beam 45 degrees right of the heading */
#define CS_LEFT_R     3   /* left colour sensor (45 degrees left, 6.6 cm ahead), 0 to 255 */
#define CS_LEFT_G     4
#define CS_LEFT_B     5
#define CS_RIGHT_R    6   /* right colour sensor */
#define CS_RIGHT_G    7
#define CS_RIGHT_B    8
#define POSITION_X    9   /* as pos_x below */
#define POSITION_Y    10
#define SUPER_OBJ_NUM 11
#define COMPASS       12  /* heading */
#define LOADED_OBJS   13  /* as loaded_objects below */

/* Actions. */
#define CSBOT_NONE    0
#define CSBOT_COLLECT 1   /* picks up a gem next to a colour sensor */
#define CSBOT_DEPOSIT 2   /* unloads into the collection box: the robot stands still 2 s */

/* Wheel speeds run from -5 to 5; 1 is 2 cm/s. */
#define CSBOT_MAX_SPEED 5

typedef struct CsBotInput
{
    int sensor_count;                /* the values used in sensors[] */
    int sensors[CSBOT_MAX_SENSORS];  /* the design's sensors, in the sensor panel's order */
    int time;                        /* game time in seconds */
    int world;                       /* 0: World1, 1: World2 */
    int pos_x, pos_y;                /* position; 0, 0 when the positioning system is off or blind */
    int loaded_objects;              /* gems on board, as the game counts them */
    int super_num;                   /* 1 while a super object waits at super_x, super_y */
    int super_x, super_y;
    int oppo_x, oppo_y;              /* the opponent's position where the game gives it, else 0, 0 */
    int oppo_message;                /* the opponent's message where the game passes it, else 0 */
} CsBotInput;

typedef struct CsBotOutput
{
    int wheel_left, wheel_right;     /* -5 to 5 */
    int action;                      /* CSBOT_NONE, CSBOT_COLLECT or CSBOT_DEPOSIT */
    int teleport;                    /* 0, or k to ask for teleport point k (World1 only) */
    int message;                     /* passed to the opponent's oppo_message where the game allows */
} CsBotOutput;

/* The team's name, shown on the score board. */
CSBOT_EXPORT const char *CsBot_TeamName(void);

/* Text for the AI debug window. */
CSBOT_EXPORT const char *CsBot_DebugInfo(void);

/* One step: reads the robot's inputs and fills its outputs (which start at zero). */
CSBOT_EXPORT void CsBot_Step(const CsBotInput *in, CsBotOutput *out);

#endif
