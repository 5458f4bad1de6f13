/*
 * Joins the command-line arguments with spaces and runs an Updater built from them.
 */
using System;

internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        Updater updater = new Updater(string.Join(" ", args));
        updater.RunUpdate();
    }
}
