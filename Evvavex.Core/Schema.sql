-- Local copy of one employee's campaign, one SQLite file per employee and campaign.
CREATE TABLE IF NOT EXISTS campaigns (
    id INTEGER PRIMARY KEY,
    campaign_UID TEXT UNIQUE,
    campaign_name TEXT, account_name TEXT, status TEXT, launch_date TEXT,
    created_by TEXT, updated_by TEXT, created_at TEXT, updated_at TEXT,
    campaigner_target INTEGER, researcher_target INTEGER, weekly_target INTEGER,
    number_of_contacts INTEGER, current_contact_created INTEGER, weekly_contact_created INTEGER,
    lead INTEGER, hot INTEGER, cold INTEGER, negative INTEGER, bounced INTEGER, not_contacted INTEGER
);
CREATE TABLE IF NOT EXISTS lqps (
    id INTEGER PRIMARY KEY,
    campaign_id INTEGER,
    solution_market TEXT, region TEXT, target_industries TEXT, decision_makers TEXT, target_list TEXT,
    revenue_min REAL, revenue_max REAL, pseudo_name TEXT, created_at TEXT, updated_at TEXT
);
CREATE TABLE IF NOT EXISTS contacts (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    first_name TEXT, last_name TEXT, email TEXT, alternate_email TEXT, title TEXT, department TEXT,
    contact_number TEXT, fax_number TEXT, website TEXT, company_name TEXT, revenue TEXT, team_size TEXT,
    bed_count TEXT, aum TEXT, type TEXT, specialties TEXT, vertical TEXT, domain1 TEXT, domain2 TEXT,
    founded_year TEXT, company_source TEXT, contact_source TEXT, address TEXT, city TEXT, state TEXT,
    zip TEXT, country TEXT,
    contact_UID TEXT, local_UID TEXT, campaign_UID TEXT,
    is_valid INTEGER NOT NULL DEFAULT 1,
    soft_delete INTEGER NOT NULL DEFAULT 0,
    is_updated INTEGER NOT NULL DEFAULT 0,
    color_code TEXT NOT NULL DEFAULT '#FFFFFF|#000000',
    created_at TEXT, updated_at TEXT
);
CREATE TABLE IF NOT EXISTS campaign_contacts (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    contact_id INTEGER UNIQUE,
    lead_status TEXT, inital_contact TEXT, first_followup TEXT, second_followup TEXT, third_followup TEXT,
    fourth_followup TEXT, fifth_followup TEXT, sixth_followup TEXT, seventh_followup TEXT,
    eighth_followup TEXT, ninth_followup TEXT, tenth_followup TEXT, eleventh_followup TEXT,
    bounce TEXT, first_reponse TEXT, second_reponse TEXT, draft_UID TEXT
);
CREATE TABLE IF NOT EXISTS dnc (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    campaign_UID TEXT, contact_name TEXT, company_name TEXT, email TEXT, website TEXT, website_domain TEXT
);
CREATE TABLE IF NOT EXISTS plugin_info (
    key TEXT PRIMARY KEY,
    value TEXT
);
CREATE TABLE IF NOT EXISTS sync_status (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    sync_type TEXT, start_time TEXT, end_time TEXT, status INTEGER
);
