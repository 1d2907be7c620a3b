-- The small master database the library reads (master.db): just the columns it uses, and a coherent data set.
CREATE TABLE unit_data (unit_id INTEGER PRIMARY KEY, unit_name TEXT);
INSERT INTO unit_data VALUES (100101, '优衣'), (100201, '依里'), (100301, '怜'), (105701, '可可萝'), (170101, '可可萝(公主)'), (190101, '助战'), (302100, '飞龙');

CREATE TABLE unit_skill_data (unit_id INTEGER PRIMARY KEY, union_burst INTEGER, union_burst_evolution INTEGER,
  main_skill_1 INTEGER, main_skill_2 INTEGER, main_skill_3 INTEGER, main_skill_4 INTEGER, main_skill_5 INTEGER,
  main_skill_6 INTEGER, main_skill_7 INTEGER, main_skill_8 INTEGER, main_skill_9 INTEGER, main_skill_10 INTEGER,
  main_skill_evolution_1 INTEGER, ex_skill_1 INTEGER, ex_skill_2 INTEGER, ex_skill_3 INTEGER, ex_skill_4 INTEGER,
  ex_skill_5 INTEGER, ex_skill_evolution_1 INTEGER, ex_skill_evolution_2 INTEGER, ex_skill_evolution_3 INTEGER,
  ex_skill_evolution_4 INTEGER, ex_skill_evolution_5 INTEGER);
INSERT INTO unit_skill_data VALUES
  (100101, 1001001, 1001011, 1001002, 1001003, 0, 0, 0, 0, 0, 0, 0, 0, 1001012, 1001501, 0, 0, 0, 0, 1001511, 0, 0, 0, 0),
  (100201, 1002001, 0, 1002002, 1002003, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1002501, 0, 0, 0, 0, 1002511, 0, 0, 0, 0),
  (105701, 1057001, 1057011, 1057002, 1057003, 0, 0, 0, 0, 0, 0, 0, 0, 1057012, 1057501, 0, 0, 0, 0, 1057511, 0, 0, 0, 0),
  (170101, 1701001, 0, 1701002, 1701003, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1701501, 0, 0, 0, 0, 1701511, 0, 0, 0, 0),
  (190101, 1901001, 0, 1901002, 1901003, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1901501, 0, 0, 0, 0, 1901511, 0, 0, 0, 0),
  (302100, 3021001, 0, 3021002, 3021003, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3021501, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE skill_data (skill_id INTEGER PRIMARY KEY, name TEXT, action_1 INTEGER, action_2 INTEGER, action_3 INTEGER,
  action_4 INTEGER, action_5 INTEGER, action_6 INTEGER, action_7 INTEGER, action_8 INTEGER, action_9 INTEGER, action_10 INTEGER);
INSERT INTO skill_data VALUES
  (1001001, '治愈之光', 100100101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001011, '治愈之光+', 100101101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001002, '祈愿', 100100201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001003, '花之守护', 100100301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001012, '祈愿+', 100101201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001501, '魔力提升', 100150101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1001511, '魔力提升+', 100151101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002001, '连续突击', 100200101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002002, '旋风斩', 100200201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002003, '突进', 100200301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002501, '攻击提升', 100250101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002511, '攻击提升+', 100251101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057001, '精灵之歌', 105700101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057011, '精灵之歌+', 105701101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057002, '风之刃', 105700201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057003, '守护之风', 105700301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057012, '风之刃+', 105701201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057501, '物防提升', 105750101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057511, '物防提升+', 105751101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1701001, '公主之剑', 170100101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1701002, '光之刃', 170100201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1701003, '光之盾', 170100301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1701501, '全能提升', 170150101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1701511, '全能提升+', 170151101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1901001, '助战一击', 190100101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1901002, '助战二击', 190100201, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1901003, '助战三击', 190100301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1901501, '助战提升', 190150101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1901511, '助战提升+', 190151101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3021001, '龙息', 302100101, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3021002, '龙鳞护盾', 302100201, 302100202, 0, 0, 0, 0, 0, 0, 0, 0),
  (3021003, '龙爪', 302100301, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3021501, '龙之威压', 302150101, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE skill_action (action_id INTEGER PRIMARY KEY, action_type INTEGER);
INSERT INTO skill_action VALUES (100100201, 1), (302100101, 1), (302100201, 1), (302100202, 73), (302100301, 1);

CREATE TABLE enemy_parameter (enemy_id INTEGER PRIMARY KEY, unit_id INTEGER, name TEXT, level INTEGER, rarity INTEGER,
  union_burst_level INTEGER, main_skill_lv_1 INTEGER, main_skill_lv_2 INTEGER, main_skill_lv_3 INTEGER, main_skill_lv_4 INTEGER,
  main_skill_lv_5 INTEGER, main_skill_lv_6 INTEGER, main_skill_lv_7 INTEGER, main_skill_lv_8 INTEGER, main_skill_lv_9 INTEGER,
  main_skill_lv_10 INTEGER, ex_skill_lv_1 INTEGER, ex_skill_lv_2 INTEGER, ex_skill_lv_3 INTEGER, ex_skill_lv_4 INTEGER, ex_skill_lv_5 INTEGER);
INSERT INTO enemy_parameter VALUES
  (401011401, 302100, '飞龙', 200, 5, 200, 210, 220, 0, 0, 0, 0, 0, 0, 0, 0, 230, 0, 0, 0, 0),
  (401011402, 302101, '飞龙之翼', 200, 5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (401011403, 302102, '飞龙之尾', 200, 5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE talent_quest_enemy_parameter (enemy_id INTEGER PRIMARY KEY, name TEXT);
INSERT INTO talent_quest_enemy_parameter VALUES (900000001, '试炼魔像');

CREATE TABLE enemy_m_parts (enemy_id INTEGER PRIMARY KEY, child_enemy_parameter_1 INTEGER, child_enemy_parameter_2 INTEGER,
  child_enemy_parameter_3 INTEGER, child_enemy_parameter_4 INTEGER);
INSERT INTO enemy_m_parts VALUES (401011401, 401011402, 0, 401011403, 0);

CREATE TABLE clan_battle_period (clan_battle_id INTEGER PRIMARY KEY);
INSERT INTO clan_battle_period VALUES (1038), (1051);

CREATE TABLE clan_battle_2_map_data (clan_battle_id INTEGER, lap_num_from INTEGER, phase INTEGER);
INSERT INTO clan_battle_2_map_data VALUES (1038, 1, 1), (1038, 4, 2), (1051, 1, 1), (1051, 4, 2), (1051, 11, 3), (1051, 31, 4);

CREATE TABLE unlock_rarity_6 (unit_id INTEGER, slot_id INTEGER, unlock_flag INTEGER);
INSERT INTO unlock_rarity_6 VALUES (105701, 1, 1), (105701, 2, 1), (105701, 3, 1), (100201, 1, 0);

CREATE TABLE chara_story_status (story_id INTEGER PRIMARY KEY, status_type_1 INTEGER, status_type_2 INTEGER, status_type_3 INTEGER,
  status_type_4 INTEGER, status_type_5 INTEGER, status_rate_1 INTEGER, status_rate_2 INTEGER, status_rate_3 INTEGER,
  status_rate_4 INTEGER, status_rate_5 INTEGER, chara_id_1 INTEGER, chara_id_2 INTEGER, chara_id_3 INTEGER, chara_id_4 INTEGER,
  chara_id_5 INTEGER, chara_id_6 INTEGER, chara_id_7 INTEGER, chara_id_8 INTEGER, chara_id_9 INTEGER, chara_id_10 INTEGER);
INSERT INTO chara_story_status VALUES
  (1001001, 1, 4, 0, 0, 0, 300, 20, 0, 0, 0, 1001, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (1002001, 2, 1, 0, 0, 0, 15, 200, 0, 0, 0, 1002, 1001, 0, 0, 0, 0, 0, 0, 0, 0),
  (1057001, 3, 0, 0, 0, 0, 10, 0, 0, 0, 0, 1057, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE unit_promotion (unit_id INTEGER, promotion_level INTEGER, equip_slot_1 INTEGER, equip_slot_2 INTEGER,
  equip_slot_3 INTEGER, equip_slot_4 INTEGER, equip_slot_5 INTEGER, equip_slot_6 INTEGER);
INSERT INTO unit_promotion VALUES
  (100101, 15, 103611, 103612, 103613, 103614, 103615, 999999),
  (100201, 15, 103611, 103612, 103613, 103614, 103615, 103616),
  (105701, 15, 103612, 103613, 103614, 103615, 103616, 103611),
  (170101, 15, 103611, 103612, 103613, 103614, 103615, 103616),
  (190101, 15, 103611, 103612, 103613, 103614, 103615, 103616);

CREATE TABLE equipment_data (equipment_id INTEGER PRIMARY KEY, promotion_level INTEGER);
INSERT INTO equipment_data VALUES (103611, 6), (103612, 6), (103613, 6), (103614, 7), (103615, 7), (103616, 7);

CREATE TABLE equipment_enhance_data (promotion_level INTEGER, equipment_enhance_level INTEGER, total_point INTEGER);
INSERT INTO equipment_enhance_data VALUES (6, 1, 60), (6, 2, 180), (6, 3, 360), (6, 4, 600), (6, 5, 900),
  (7, 1, 80), (7, 2, 240), (7, 3, 480), (7, 4, 800), (7, 5, 1200);

CREATE TABLE unique_equipment_enhance_data (equip_slot INTEGER, enhance_level INTEGER, total_point INTEGER, rank INTEGER);
INSERT INTO unique_equipment_enhance_data VALUES (1, 1, 0, 1), (1, 100, 9000, 5), (1, 140, 15000, 8), (1, 160, 19000, 9),
  (2, 1, 0, 1), (2, 160, 21000, 6);

CREATE TABLE unit_unique_equipment (unit_id INTEGER, equip_slot INTEGER, equip_id INTEGER);
INSERT INTO unit_unique_equipment VALUES (100101, 1, 130011), (100101, 2, 130012), (105701, 1, 135711);

CREATE TABLE ex_equipment_data (ex_equipment_id INTEGER PRIMARY KEY, rarity INTEGER);
INSERT INTO ex_equipment_data VALUES (2010101, 3), (2020101, 4);

CREATE TABLE ex_equipment_enhance_data (rarity INTEGER, total_point INTEGER, rankup_level INTEGER);
INSERT INTO ex_equipment_enhance_data VALUES (3, 0, 0), (3, 500, 1), (3, 1500, 2), (4, 0, 0), (4, 800, 1), (4, 2400, 2);
