/*
 * Collects every object tagged "block" at Start. On each advanceState call other than value 1, it
 * tries to move blockChangeCount blocks, mixing falls and rises according to blockFallToRiseRatio.
 * Before each attempt, sortScripts orders the array by checkBlock, highest first, so the
 * most-entered blocks are tried first and already moved blocks (-1) sink to the end.
 */
using UnityEngine;

[System.Serializable]
public class blockManager : MonoBehaviour
{
    blockBehaviour[] blockScripts; // holds all the block behaviour scripts of each block

    public int blockFallToRiseRatio = 2; // number of falling blocks as opposed to rising blocks
    public int blockChangeCount = 5; // number of blocks to attempt to drop/rise per change/attack

    public void Start()
    {
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("block");
        blockScripts = new blockBehaviour[blocks.Length];

        for (var i = 0; i < blockScripts.Length; i++)
        {
            blockScripts[i] = blocks[i].GetComponent(typeof(blockBehaviour)) as blockBehaviour;
        }
    }

    public void advanceState(int value)
    {
        if (value == 1)
            return;

        // Passed as dropBlock's value: 0 plays the fall, 1 the rise.
        int dropping;
        int ratio = blockFallToRiseRatio;

        for (int j = 0; j < blockChangeCount; j++)
        {
            sortScripts();
                
            // With the default ratio 2, attempts 0 to 4 give 0, 0, 1, 0, 0: ratio goes 1, 0, then
            // -1, which resets it to 2 and makes a rise, then 1 and 0 again.
            ratio--;
            if (ratio < 0)
            {
                dropping = 1;
                ratio = blockFallToRiseRatio;
            }
            else
            {
                dropping = 0;
            }

            int i = 0;
            // Walks the sorted array until one block accepts the move, stopping at the first moved
            // block since all of those sort last; attempt j waits j*0.125 s, so the fifth waits
            // 0.5 s.
            while(i < blockScripts.Length && blockScripts[i].checkBlock() >= 0 && !blockScripts[i].dropBlock(dropping, (j * 0.125f)))
            {
                i++;
            }
        }

        // Each call enlarges the next one by two blocks: 5, 7, 9 with the default.
        blockChangeCount += 2;
    }

    public void sortScripts()
    {
        blockBehaviour block;
        int index;
        bool finished;

        // Insertion sort in descending checkBlock order; the strict less-than keeps equal counts
        // in their existing order.
        for (int i = 1; i < blockScripts.Length; i++)
        {
            block = blockScripts[i];
            index = i - 1;
            finished = false;

            while (!finished)
            {
                if (blockScripts[index].checkBlock() < block.checkBlock())
                {
                    blockScripts[index+1] = blockScripts[index];
                    index--;
                    if (index < 0)
                        finished = true;
                }
                else
                    finished = true;
            }
            blockScripts[index+1] = block;
        }
    }

}
