/*
 * Lists three search outcomes, found, continue and do nothing, numbered 0 to 2.
 */
using UnityEngine;
public enum SearchTerminationResults
{
    tid_found,
    tid_continue,
    tid_do_nothing
}
