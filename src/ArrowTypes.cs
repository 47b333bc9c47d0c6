/*
 * Four compass arrow directions, listed clockwise from North to West.
 */
using UnityEngine;

public enum ArrowTypes { North, East, South, West};
