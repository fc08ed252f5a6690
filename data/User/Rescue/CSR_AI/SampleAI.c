/*
 * A sample AI for the standard robot: it wanders, turns away from obstacles and field edges,
 * collects gems its colour sensors see, deposits them in the collection box and asks for a
 * teleport late in World1.
 *
 * Build: gcc -shared -fPIC -o SampleAI.so SampleAI.c
 */
#include <stdio.h>
#include "CsBotAI.h"

/* Turn away when a distance sensor reads less than this (cm). */
#define NEAR_CM          20

/* A gem: one colour channel at least GEM_MIN, the other two at most GEM_OTHER_MAX. */
#define GEM_MIN          200
#define GEM_OTHER_MAX    100

/* The collection box colour, seen by both colour sensors. */
#define BOX_R_MIN        200
#define BOX_G_MIN        100
#define BOX_G_MAX        200
#define BOX_B_MAX        80

/* Deposit once this many gems are loaded; never collect more than MAX_LOAD. */
#define DEPOSIT_LOAD     1
#define MAX_LOAD         6

/* Ask for teleport point 1 from this game time (seconds) in World1. */
#define TELEPORT_TIME    200

static char debug_text[256] = "";
static int turn_steps = 0;      /* steps left of a turn away from an obstacle */
static int turn_right = 0;      /* the turn's direction */
static int bias = 0;            /* -1 curves left, 1 curves right, 0 straight */
static int deposited = 0;       /* a deposit was asked for; the robot leaves the box before the next */
static unsigned int seed = 12345;

static int random_below(int n)
{
    seed = seed * 1103515245u + 12345u;
    return (int)((seed >> 16) % (unsigned int)n);
}

static int is_gem(int r, int g, int b)
{
    if (r >= GEM_MIN && g <= GEM_OTHER_MAX && b <= GEM_OTHER_MAX) return 1;
    if (g >= GEM_MIN && r <= GEM_OTHER_MAX && b <= GEM_OTHER_MAX) return 1;
    if (b >= GEM_MIN && r <= GEM_OTHER_MAX && g <= GEM_OTHER_MAX) return 1;
    return 0;
}

static int is_box(int r, int g, int b)
{
    return r >= BOX_R_MIN && g >= BOX_G_MIN && g <= BOX_G_MAX && b <= BOX_B_MAX;
}

CSBOT_EXPORT const char *CsBot_TeamName(void)
{
    return "Sample Team";
}

CSBOT_EXPORT const char *CsBot_DebugInfo(void)
{
    return debug_text;
}

CSBOT_EXPORT void CsBot_Step(const CsBotInput *in, CsBotOutput *out)
{
    const int *s = in->sensors;
    const char *doing = "wander";

    if (in->sensor_count <= LOADED_OBJS) return;

    /* The rules pay a deposit once the robot has left the box. */
    if (!is_box(s[CS_LEFT_R], s[CS_LEFT_G], s[CS_LEFT_B]) && !is_box(s[CS_RIGHT_R], s[CS_RIGHT_G], s[CS_RIGHT_B]))
        deposited = 0;

    if (turn_steps == 0 && (s[US_FRONT] < NEAR_CM || s[US_LEFT] < NEAR_CM || s[US_RIGHT] < NEAR_CM))
    {
        /* Turn away from the nearer side, for a random while. */
        turn_steps = 10 + random_below(40);
        turn_right = s[US_LEFT] < s[US_RIGHT];
    }

    if (turn_steps > 0)
    {
        doing = "turn";
        turn_steps--;
        out->wheel_left = turn_right ? 2 : -2;
        out->wheel_right = -out->wheel_left;
    }
    else
    {
        /* Now and then the wander changes its curve. */
        if (random_below(60) == 0) bias = random_below(3) - 1;
        out->wheel_left = bias < 0 ? 3 : 4;
        out->wheel_right = bias > 0 ? 3 : 4;
    }

    if (in->loaded_objects < MAX_LOAD &&
        (is_gem(s[CS_LEFT_R], s[CS_LEFT_G], s[CS_LEFT_B]) || is_gem(s[CS_RIGHT_R], s[CS_RIGHT_G], s[CS_RIGHT_B])))
    {
        doing = "collect";
        out->action = CSBOT_COLLECT;
    }
    else if (deposited)
    {
        doing = "leave box";
    }
    else if (in->loaded_objects >= DEPOSIT_LOAD &&
        is_box(s[CS_LEFT_R], s[CS_LEFT_G], s[CS_LEFT_B]) && is_box(s[CS_RIGHT_R], s[CS_RIGHT_G], s[CS_RIGHT_B]))
    {
        doing = "deposit";
        out->wheel_left = out->wheel_right = 0;
        out->action = CSBOT_DEPOSIT;
        deposited = 1;
    }
    else if (in->loaded_objects >= DEPOSIT_LOAD && turn_steps == 0 && is_box(s[CS_LEFT_R], s[CS_LEFT_G], s[CS_LEFT_B]))
    {
        /* One sensor on the box: steer into it. */
        doing = "to box";
        out->wheel_left = 1;
        out->wheel_right = 3;
    }
    else if (in->loaded_objects >= DEPOSIT_LOAD && turn_steps == 0 && is_box(s[CS_RIGHT_R], s[CS_RIGHT_G], s[CS_RIGHT_B]))
    {
        doing = "to box";
        out->wheel_left = 3;
        out->wheel_right = 1;
    }

    if (in->world == 0 && in->time >= TELEPORT_TIME) out->teleport = 1;

    snprintf(debug_text, sizeof(debug_text),
        "time %d  %s\nfront %d  left %d  right %d\nleft colour %d,%d,%d  right colour %d,%d,%d\n"
        "position %d,%d  compass %d  loaded %d",
        in->time, doing, s[US_FRONT], s[US_LEFT], s[US_RIGHT],
        s[CS_LEFT_R], s[CS_LEFT_G], s[CS_LEFT_B], s[CS_RIGHT_R], s[CS_RIGHT_G], s[CS_RIGHT_B],
        in->pos_x, in->pos_y, s[COMPASS], in->loaded_objects);
}
