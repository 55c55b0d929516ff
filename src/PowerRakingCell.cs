/*
 * Hides itself for a null ranking. Otherwise it passes the ranking's fields to the base Show, with
 * battle ability cast to int.
 */
using UnityEngine;

public class PowerRakingCell : AbstractRankingCell {
    
    public void Show(Ranking ranking, int index) {
        cacheGameObject.SetActive(ranking);
        if (ranking)
        {
            Show(index, ranking.rank, ranking.level, ranking.fullName, (int)ranking.battleAbility);
        }
    }
}
