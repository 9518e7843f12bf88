/*
 * Phase lifecycle states Inactive, Start, Action and Complete, numbered zero to three.
 */
using System;

public enum PhaseState { Inactive, Start, Action, Complete }
