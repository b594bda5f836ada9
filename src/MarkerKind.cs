/*
 * Marker kinds; MinimapView picks a dot colour by each kind's position here.
 */
namespace ClearMinimap;

enum MarkerKind { Teammate, Deal, Objective, Home, Location }
