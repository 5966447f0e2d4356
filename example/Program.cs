/*
 * Drives the game from console commands, printing what happens to standard output.
 */
using System;

new Host(Console.Out).Run(Console.In);
