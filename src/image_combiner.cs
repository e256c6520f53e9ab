/*
 * Lazily loads and caches the main image archive from Resources; a failed load is retried on the
 * next access.
 */
using UnityEngine;

public static class image_combiner
{
    private static IMAGE_ARCHIVE main_archive = null;
    public static IMAGE_ARCHIVE get_mainA
    {
        get
        {
            main_archive = main_archive ?? Resources.Load("Archive/MainArchive") as IMAGE_ARCHIVE;
            return main_archive;
        }
    }
}
