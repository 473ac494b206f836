CREATE INDEX IF NOT EXISTS IX_Events_UtcTimestamp ON Events (UtcTimestamp)
